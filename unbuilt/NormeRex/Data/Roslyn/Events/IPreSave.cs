/*
 * Script event before saving; its inputs add the save file path.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface IPreSave : IEventBase {
        ISaveEventIn In { get; }
        IEventScriptingUi Ui { get; }
    }
}
