/*
 * Builds a DataTable with string Text and Value columns from dictionaries, lists or single pairs,
 * turning null into an empty string. GetDataTable hands over the accumulated table and starts a
 * new empty one, so each call returns only the rows added since the previous call.
 */
using System.Data;
using System.Collections;

namespace Velleto.Util.Common
{
	/// <summary>
	/// 下拉列表工厂
	/// </summary>
	public class DropListTableFactory
	{
		private DataTable table = null;

		public DropListTableFactory()
		{
			Init();
		}

		private void Init()
		{
			table = new DataTable();
			table.Columns.Add("Text", typeof(string));
			table.Columns.Add("Value", typeof(string));
		}

		/// <summary>
		/// adds from an idictionary
		/// </summary>
		public void Add(IDictionary id)
		{
			IEnumerator i = id.Keys.GetEnumerator();
			while (i.MoveNext())
				Add(i.Current, id[i.Current]);
		}

		/// <summary>
		/// adds from  list
		/// </summary>
		public void Add(IList list)
		{

			IEnumerator i = list.GetEnumerator();
			while (i.MoveNext())
				Add(i.Current, i.Current);
		}

		public void Add(object itemvalue, object itemtext)
		{
			DataRow dr = table.NewRow();

			if (itemvalue == null)
				itemvalue = "";
			if (itemtext == null)
				itemtext = "";

			dr["Text"] = itemtext.ToString();
			dr["Value"] = itemvalue.ToString();

			table.Rows.Add(dr);
		}

		public DataTable GetDataTable()
		{
			DataTable temp = table;
			Init();
			return temp;
		}

	}
}
