/*
 * Holds the current font name and size and raises FontChanged, while FontUpdateRequired passes in
 * a new name and size.
 */
using System;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IUserFontSettings
    {
        string FontName { get; }
        double FontSize { get; }

        event Action<string, double> FontChanged;

        void FontUpdateRequired(string fontName, double fontSize);
    }
}
