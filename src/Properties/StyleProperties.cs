/*
 * Style maps for the table, header, even rows, odd rows and individual row indexes. ToHTML joins
 * each map into an inline style attribute, while printing reads only their "background-color" and
 * "color" entries as "#rrggbb". The defaults set header and row colors, padding and heights.
 */
using System;
using System.Collections.Generic;

namespace ExtendedDataTableLibrary.Properties
{
	public class StyleProperties
	{
		private Style _TableStyle = new Style();
		private Style _HeaderStyle = new Style();
		private Style _RowStyle = new Style();
		private Style _AlternatingRowStyle = new Style();
		/// <summary>
		/// Keyed by zero-based row index; an entry replaces the alternating styles for that row.
		/// </summary>
		private Dictionary<int, Style> _RowSpecificStyle = new Dictionary<int, Style>();

		public StyleProperties()
		{
			SetInitialStyleProperties();
		}

		private void SetInitialStyleProperties()
		{
			_HeaderStyle.Add("background-color", "#075b98");
			_HeaderStyle.Add("color", "#FFFFFF");
			_HeaderStyle.Add("padding-left", "10px");
			_HeaderStyle.Add("font-weight", "bold");
			_HeaderStyle.Add("height", "25px");
			_RowStyle.Add("background-color", "#e1edfb");
			_RowStyle.Add("padding-left", "10px");
			_RowStyle.Add("height", "25px");
			_AlternatingRowStyle.Add("background-color", "#FFFFFF");
			_AlternatingRowStyle.Add("padding-left", "10px");
			_AlternatingRowStyle.Add("height", "25px");
		}

		public Style TableStyle
		{
			get { return _TableStyle; }
			set { _TableStyle = value; }
		}
		public Style HeaderStyle
		{
			get { return _HeaderStyle; }
			set { _HeaderStyle = value; }
		}
		public Style RowStyle
		{
			get { return _RowStyle; }
			set { _RowStyle = value; }
		}
		public Style AlternatingRowStyle
		{
			get { return _AlternatingRowStyle; }
			set { _AlternatingRowStyle = value; }
		}
		public Dictionary<int, Style> RowSpecificStyle
		{
			get { return _RowSpecificStyle; }
			set { _RowSpecificStyle = value; }
		}

	}

	/// <summary>
	/// A CSS property-to-value map.
	/// </summary>
	public class Style : Dictionary<String, String>
	{
		/// <summary>
		/// Joins entries as key:value; in enumeration order, so {color:#FFFFFF} gives
		/// "color:#FFFFFF;". An empty style gives "".
		/// </summary>
		public string Value
		{
			get
			{
				string rVal = "";
				foreach (KeyValuePair<string, string> kVP in this)
				{
					rVal = rVal + kVP.Key + ":" + kVP.Value + ";";
				}
				return rVal;
			}
		}
	}
}
