/*
 * Defines what a layout-management view model exposes: the dependency container, the selected
 * layout and selector, the assay layout configuration, several capability flags, and two
 * operations that create or edit a layout of a given UserLayoutType.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.UserLayout.Selector;

namespace NormeRex.Desktop.Wizard.Steps  {
public interface ILayoutManagementViewModel  {
  NormeRex.PlugIns.IDependencyContainer Container { get; }

  bool UsePlexContainers { get; }
  bool CanEditSelectedLayout { get; }
  bool HasMultiplePlateData { get; }

  bool SingleCreateButtonMode { get; }
  BaseLayout SelectedLayout { get; }
  UserLayoutSelectorControl Selector { get; }
  assayLayouts LayoutConfiguration { get; }

  void CreateNewLayout(UserLayoutType layout);
  void EditSelectedLayout(UserLayoutType layout);

  bool IsRack { get;  }
}
}
