namespace Evtador.Controls.Themes
{
    /// <summary>
    /// Marks a theme that ThemeManager can hold as its CurrentTheme.
    /// </summary>
    public interface ITheme
    {
    }
}
