/*
 * Script event after saving; its inputs add the save file path.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface ISaved : IEventBase {
        ISaveEventIn In { get; }
        IEventScriptingUi Ui { get; }
    }
}
