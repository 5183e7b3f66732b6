using System;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Analysis.ViewModels;

/// <summary>
/// Quality control add action view model.
/// </summary>
public class QualityControlAddActionViewModel : QualityControlActionViewModelBase
{
	private readonly Action onInvoked;

	/// <summary>
	/// Initializes a new instance of the <see cref="QualityControlAddActionViewModel"/> class.
	/// </summary>
	/// <param name="container">The dependency container</param>
	/// <param name="onInvoked">Action to execute when this button is invoked</param>
	public QualityControlAddActionViewModel(IDependencyContainer container, Action onInvoked) : base(container)
	{
		// The callback is not null-checked, so passing null fails only when the button is invoked.
		this.onInvoked = onInvoked;
		Label = "New Configuration";
		IconSource = Assets.Actions.QcNew!;
	}

	/// <summary>
	/// Gets the action to execute when this button is invoked.
	/// </summary>
	private Action OnInvoked => onInvoked;

	/// <inheritdoc/>
	protected override void CommandExecute()
	{
		QualityControlWizardResult wizardResult = getQualityControlWizardResult();
		HandleResult(wizardResult);
	}

	/// <summary>
	/// Use the <see cref="QualityControlWizard"/> instance to run the quality control wizard.
	/// </summary>
	/// <returns>QCWizard result</returns>
	private QualityControlWizardResult getQualityControlWizardResult()
	{
		// The callback runs before the settings are gathered, so anything it changes is seen by
		// the wizard.
		OnInvoked();
		QualityControlWizardSettings settings = GetQualityControlWizardSettings();
		return QualityControlWizard.NewQualityControlWizard(settings);
	}

	/// <inheritdoc/>
	public override void OnChanged(NormeRex.Data.Xml.QualityControl value)
	{
	}
}
