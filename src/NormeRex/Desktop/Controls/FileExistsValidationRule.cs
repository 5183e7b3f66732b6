using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls;

/// <summary>A binding validation rule that accepts a path only when the file exists.</summary>
public class FileExistsValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var path = value as string;
        return File.Exists(path)
            ? ValidationResult.ValidResult
            : new ValidationResult(false, "The file does not exist.");
    }
}
