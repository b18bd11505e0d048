/*
 * Three Hashtables keyed by column name: heading text, HTML align value and String.Format pattern.
 * ColumnNames also picks which columns ToHTML shows, and only ToHTML reads the other two.
 */
using System.Collections;

namespace ExtendedDataTableLibrary.Properties
{
	public class FormatProperties
	{
		private Hashtable _ColumnNames = new Hashtable();
		private Hashtable _ColumnAlignments = new Hashtable();
		private Hashtable _ColumnFormats = new Hashtable();

		public Hashtable ColumnNames
		{
			get { return _ColumnNames; }
		}

		public Hashtable ColumnAlignments
		{
			get { return _ColumnAlignments; }
		}

		public Hashtable ColumnFormats
		{
			get { return _ColumnFormats; }
		}
	}
}
