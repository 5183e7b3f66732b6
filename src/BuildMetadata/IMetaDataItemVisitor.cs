/*
 * Declares a visitor contract whose one method takes a MetaDataItemViewModel.
 */
using NormeRex.Desktop.Wizard.Steps;

namespace BuildMetadata {
internal interface IMetaDataItemVisitor  {
  void Visit(MetaDataItemViewModel model);
}
}
