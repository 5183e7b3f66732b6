/*
 * Model and observer contracts, with generic variants typed by the model type.
 */
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
  internal interface IDataModel
  {
    void Subscribe(IDataObserver observer);

    ValidationResult Validate();
  }

  internal interface IDataModel<out T> : IDataModel where T : class
  {
    T GetDataModel();
  }

  internal interface IDataObserver
  {
    void RaiseUpdated(IDataModel model);
  }

  /// <summary>
  /// The in modifier lets an observer of a base model type be used as an observer of a derived
  /// model type.
  /// </summary>
  internal interface IDataObserver<in T> : IDataObserver where T : IDataModel
  {
    void RaiseUpdated(T model);
  }
}
