using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

namespace Pronounce
{
	/// <summary>
	/// This class is responsible for getting the localized version of a number of GUI texts and some other strings.
	/// When it gets initialized with a resx file name then text having a certain ID can be retrieved as a string.
	/// 
	/// Note: the text database can be edited with a resource editor that is available from Microsoft. If you search for
	///       resx editor then it can be found easily. After download and installation this they can be opened by double
	///       clicking on a resx file.
	///       
	///       Content of files translated or to be changed goes into files having the name of the proper language
	///       extension specific culture name, e.g. Localization.en-us.resx or Localization.hu-hu.resx.   
	///</summary>

	class Localization
	{
		public string CultureId;
		private ResXResourceSet Texts = null;

		public Localization()
		{
			// Without a resx file, texts are not loaded and only the culture name is known.
			CultureId = System.Globalization.CultureInfo.CurrentUICulture.Name; 
		}

		/// <summary>
		/// Initializes an object with texts taken from a .net resx file. The constructor expects the name of a resx file.
		/// If the resx file name from the client connection is empty then this object contains no texts 
		/// and the default hard coded texts are used.
		/// </summary>
		
		public Localization(string resxFileName)
		{
			if (string.IsNullOrEmpty(resxFileName))
				return;
			// Any failure, such as a missing or unreadable file, is swallowed and the object
			// behaves as if no file was given.
			try
			{
				//The name has 2 dots, the part after the first dot is taken as the culture identifier.
				Texts = new ResXResourceSet( resxFileName);
				// Split keeps every dot-separated part, so "Localization.hu-hu.resx" gives "hu-hu"
				// at index 1; a name without a dot throws here and is caught below, leaving Texts
				// loaded but CultureId null.
				string cultureid = ( resxFileName.Split(new char[] {'.'}) )[1];
				// A part that names no known culture falls back to the current UI culture, so
				// CultureId always holds a real culture name once this line runs.
				CultureId = IsValidCultureIdentifier(cultureid) ? cultureid : CultureInfo.CurrentUICulture.Name; 
			}
			catch
			{
			}
		}

		/// <summary>
		/// The finalizer releases the resource set when no caller has done so.
		/// </summary>
		~Localization()
		{
			if (Texts != null)
				Texts.Close();
		}

		private bool IsValidCultureIdentifier(string cultureid)
		{
			return CultureInfo.GetCultures( CultureTypes.AllCultures).Any( culture => string.Equals(culture.Name, cultureid, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Sets the caption of the given menu item to the appropriate localized (or hard coded) string.
		/// </summary>
		/// <param name="myMenuItem">The menu item to be modified.</param>
		/// <param name="myTextID">A TextId element that identifies the text which is used for the menu item.</param>

		public void ApplyText( ToolStripMenuItem myMenuItem, TextId myTextID)
		{
			if (Texts != null)
			{
				var text = Texts.GetString(myTextID.ToString());
				// An empty or missing translation keeps the hard coded caption already on the
				// item.
				myMenuItem.Text = string.IsNullOrEmpty(text)? myMenuItem.Text : text;
			}
		}

		/// <summary>
		/// Sets the caption of the given control to the appropriate localized (or hard coded) string.
		/// </summary>
		/// <param name="myControl">The control to be modified.</param>
		/// <param name="myTextID">A TextId element that identifies the text which is used for the control.</param>

		public void ApplyText(Control myControl, TextId myTextID)
		{
			if (Texts != null)
			{
				var text = Texts.GetString(myTextID.ToString());
				myControl.Text = string.IsNullOrEmpty(text)? myControl.Text : text;
			}
		}

		/// <summary>
		/// Returns a localized text defined by a TextId element.
		/// </summary>
		/// <param name="myTextID">An element identifying a text inside the text database.</param>
		/// <returns>The localized (or empty) string.</returns>

		public string Text(TextId myTextID)
		{
			if (Texts == null)
				return string.Empty;
			return Texts.GetString(myTextID.ToString()) ?? string.Empty;
		}

		/// <summary>
		/// Returns a localized text defined by a TextId element.
		/// </summary>
		/// <param name="myTextID">An element identifying a text inside the text database.</param>
		/// <param name="myAlternativeText">The text normally returned when the database of the given element is missing.</param>
		/// <returns>The localized (or the alternative) text.</returns>

		public string Text( TextId myTextID, string myAlternativeText)
		{
			if (Texts == null)
				return myAlternativeText;
			var text = Texts.GetString(myTextID.ToString());
			// A key that is missing or maps to an empty string both yield the alternative text.
			text = string.IsNullOrEmpty(text) ? myAlternativeText : text;
			return text;
		}

		/// <summary>
		/// Searches for a string by its id prefix and returns its value if found.
		/// </summary>
		/// <param name="myTextIDPrefix">The prefix of a text ID in the text database
		/// (if the text ID is "abcdef" then the prefix may be "abcde").</param>
		/// <returns>The first string whose ID begins with the given prefix.</returns>

		public string FindFirstText(string myTextIDPrefix)
		{
			if (Texts == null)
				return string.Empty;
			foreach (System.Collections.DictionaryEntry de in Texts)
				if (((string)de.Key).StartsWith(myTextIDPrefix))
					return (string)de.Value;
			// An empty string means no key matched, the same result as having no texts loaded.
			return string.Empty;			
		}
	}
}
