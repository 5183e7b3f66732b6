/*
 * Tracks which one of a fixed number of choices, numbered from 0, is selected. The indexer exposes
 * each choice as a bool.
 */
using System;

namespace NormeRex.Common.Desktop.ApplicationHelpers {
  public class RadioSelector {
    private readonly int numberOfChoices;

    private int selectedValue;

    private readonly Action onChanged;

    public int SelectedValue {
      get {
        return selectedValue;
      }
    }

    /// <summary>
    /// Setting a choice to true selects it and calls onChanged, even if it was already selected.
    /// Setting false does nothing, so the selection cannot be cleared.
    /// </summary>
    public bool this[int choice] {
      get {
        CheckChoice(choice, "choice");
        return selectedValue == choice;
      }
      set {
        CheckChoice(choice, "choice");
        if (value) {
          selectedValue = choice;
          onChanged?.Invoke();
        }
      }
    }

    public RadioSelector(int numberOfChoices, int initialValue = 0, Action onChanged = null) {
      // initialValue must fall between 0 and numberOfChoices - 1, for example 0 to 2 for three
      // choices.
      if (numberOfChoices < 2) {
        throw new ArgumentException("Selection for less than two elements makes no practical sense.", "numberOfChoices");
      }
      this.numberOfChoices = numberOfChoices;
      CheckChoice(initialValue, "initialValue");
      this.selectedValue = initialValue;
      this.onChanged = onChanged;
    }

    private void CheckChoice(int choice, string paramName) {
      if (choice < 0 || choice >= numberOfChoices) {
        throw new ArgumentException("Initial value must be inside the selection scope.", paramName);
      }
    }
  }
}
