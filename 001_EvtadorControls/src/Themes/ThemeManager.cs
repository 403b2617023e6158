/*
 * A single shared ThemeManager keeps the current theme and merges theme resources into the
 * application's resources. Setting CurrentTheme runs the change callback, which removes the old
 * theme dictionary and inserts the new one at index 0 of the merged dictionaries. A theme that is
 * not a ResourceDictionary is neither added nor removed. AddResource and RemoveResource manage any
 * dictionary the same way, and all three methods do nothing when there is no current application.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
namespace Evtador.Controls.Themes
{
	public class ThemeManager : DependencyObject
	{
		public static readonly ThemeManager Instance = new ThemeManager();
		public static readonly DependencyProperty CurrentThemeProperty = DependencyProperty.Register("CurrentTheme", typeof(ITheme), typeof(ThemeManager), new PropertyMetadata(new PropertyChangedCallback(ThemeManager.CurrentThemeChangedCallback)));
		private ThemeManager()
		{
		}
		public ITheme CurrentTheme
		{
			get
			{
				return (ITheme)base.GetValue(ThemeManager.CurrentThemeProperty);
			}
			set
			{
				base.SetValue(ThemeManager.CurrentThemeProperty, value);
			}
		}
		private static void CurrentThemeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ThemeManager.OnThemeChanged((ITheme)e.OldValue, (ITheme)e.NewValue);
		}
		public static void AddResource(ResourceDictionary resourceDic)
		{
			if (resourceDic == null || Application.Current == null)
			{
				return;
			}
			// Removing first prevents duplicates, so re-adding a dictionary moves it to the front
			// instead of merging it twice.
			ThemeManager.RemoveResource(resourceDic);
			Collection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
			mergedDictionaries.Insert(0, resourceDic);
		}
		public static void RemoveResource(ResourceDictionary resourceDic)
		{
			if (resourceDic == null || Application.Current == null)
			{
				return;
			}
			Collection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
			ResourceDictionary resourceDictionary;
			// Dictionaries loaded from a Source match by URI, so a separately created instance of
			// the same file is found. Other dictionaries match by reference.
			if (resourceDic.Source != null)
			{
				resourceDictionary = mergedDictionaries.FirstOrDefault((ResourceDictionary r) => r.Source == resourceDic.Source);
			}
			else
			{
				resourceDictionary = mergedDictionaries.FirstOrDefault((ResourceDictionary r) => r == resourceDic);
			}
			if (resourceDictionary != null)
			{
				mergedDictionaries.Remove(resourceDictionary);
			}
		}
		private static void OnThemeChanged(ITheme oldValue, ITheme newValue)
		{
			if (Application.Current == null)
			{
				return;
			}
			ResourceDictionary oldDictionary = oldValue as ResourceDictionary;
			ResourceDictionary newDictionary = newValue as ResourceDictionary;
			if (oldDictionary != null)
			{
				ThemeManager.RemoveResource(oldDictionary);
			}
			if (newDictionary != null)
			{
				Collection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
				mergedDictionaries.Insert(0, newDictionary);
			}
		}
	}
}
