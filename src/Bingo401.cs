using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa reprezentująca kasę 'Bingo HS EJ 4.01'
	/// </summary>
	public class Bingo401 : Bingo302 // Mobile HSEJ1.00
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public Bingo401()
		{
			strName = MobileHSEJ101Link.Create().Name;
		}

		/// <summary>
		/// Obiekt reprezentujący łącze kasy.
		/// </summary>
		public override Link POSLink
		{
			get
			{
				return MobileHSEJ101Link.Create();
			}
		}

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Minor versions below 3 only. Bingo403 covers 3 and above.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("BINGO HS EJ") && a.MinorVersion < 3 select a).ToArray();
		}

		/// <summary>
		/// Gets the data table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="what">The what.</param>
		/// <returns></returns>
		protected override DataTable GetAll(DataTable table, string what)
		{
			// statusEJ answers are merged into a single row instead of one row per list.
			if (what == "statusEJ")
			{
				List<IList<object>> answer = Get(ordersReadAll[what], null);

				return DataSetHelper.MergeListsIntoRow(table, answer);
			}

			return base.GetAll(table, what);
		}

		protected override CommResult SendAll(DataTable table, string where)
		{
			// Payment forms are filtered before sending. All other tables take the base path.
			if (where == PAYFORMSTABLE)
				return SendPayForms(table, where);

			return base.SendAll(table, where);
		}

		protected virtual CommResult SendPayForms(DataTable table, string where)
		{
			// Clone copies the schema only. Rows are copied by value, so the caller's table is
			// left unchanged.
			DataTable removeSpecial = table.Clone();

			//Jeżeli maksymalna kwota w trybie off line jest ustawiona na 0
			//Forma płatności przyjmuje wartość kolejna
			foreach (DataRow dr in table.Rows)
			{
				// Equals(1) matches only a boxed int. A cash row with id 1, the name GOTÓWKA in
				// any case, and a limit of 0 is left out.
				if (dr[0].Equals(1) && String.Equals("GOTÓWKA", dr[1].ToString(), StringComparison.OrdinalIgnoreCase))
				{
					if (dr[2].Equals(0))
					{
						//Pomiń nie wysyłaj formy gotówki dla której kasa
						//Wykorzystuje 0 jako sygnał, że powinna być
						//traktowana jako kolejna
						continue;
					}
				}
				removeSpecial.Rows.Add(dr.ItemArray);
			}

			return base.SendAll(removeSpecial, where);
		}

		/// <summary>
		/// Reads row from list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">List of bytes as properties of fiscal printer.</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadPrintCfgRow( DataRow row, IList<object> list )
		{
			// The first three values map straight to columns 0 to 2. The trailing 0 written by
			// WritePrintCfgRow is not read.
			DataSetHelper.CopyToRow(row, 0, list, 0, 3);
			return true;
		}

		/// <summary>
		/// Converts row to list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>Converted row as list of bytes.</returns>
		protected override IList<object> WritePrintCfgRow( DataRow row, IList<object> list )
		{
			// nadaj 'Wszystkie drukarki obsługują opakowania'
			DataSetHelper.CopyToList(row, 0, list, 3);
			// A fixed 0 closes the list after the three settings.
			list.Add(0);
			return list;
		}
	}
}
