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
	/// Klasa opisująca kasę Mobile HS EJ wersja 2.01.
	/// </summary>
	public class MobileHS201 : MobileHSEJ102
	{
		#region Properties

		/// <summary>
		/// List of tables without neo inheritance
		/// </summary>
		protected override List<string> DontInheritTables
		{
			get
			{
				List<String> tables = new List<String>();

				// FORMEANTABLE goes ahead of the base class's list.
				tables.Add(FORMEANTABLE);
				tables.AddRange(base.DontInheritTables);

				return tables;
			}
		}

		/// <summary>
		/// Obsługiwane wersje.
		/// </summary>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Names with MOBILE HS but not MOBILE HS EJ, and major version 2 or more. EJ devices
			// stay with MobileHSEJ102.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("MOBILE HS") && !a.Name.Contains("MOBILE HS EJ") && a.MajorVersion >= 2 select a).ToArray();
		}
		#endregion Properties

		#region GetAll

		/// <summary>
		/// Pobranie z urządzenia wszystkich danych z tablicy tablica
		/// </summary>
		/// <param name="table"></param>
		/// <param name="what"></param>
		/// <returns></returns>
		protected override DataTable GetAll(DataTable table, string what)
		{
			switch(what)
			{
				// remoteLogin has its own reader. Every other table goes to the base class.
				case "remoteLogin": return ReadRemoteLogin(table, what);
			}

			return base.GetAll(table, what);
		}
		#endregion  GetAll

		#region Data readers and writers

		protected virtual DataTable ReadRemoteLogin(DataTable tab, string what)
		{
			// The plain table read: one row per reply record, in the input table's layout.
			return base.GetAll(tab, what);
		}

		/// <summary>
		/// Converts row to destination list.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>List of values.</returns>
		protected override IList<object> WriteCashiersRow( DataRow row, IList<object> list )
		{
			//'Hasła operatorów'
			DataSetHelper.CopyToList(row, 0, list, 3);
			// Two empty strings pad positions 3 and 4, so rights land at index 5 and extra rights
			// at 6.
			list.Add( "" );
			list.Add( "" );

			//'Uprawnienia'
			int rights = 0;
			int mask = 1;

			// Columns 3 to 19 map to bits 0 to 16. For example, columns 3 and 4 true gives 3.
			for ( int i=0; i<17; i++ )
			{
				rights += (bool) row[ 3+i ] ? mask : 0;
				mask <<= 1;
			}
			list.Add( rights );

			//'Dodatkowe uprawnienia'
			int extRights = 0;
			mask = 1;

			for ( int i=0; i<5; i++ )
			{
				extRights += (bool) row[ 20+i ] ? mask : 0;
				mask <<= 1;
			}
			list.Add( extRights );

			//'Numery sekcji'
			DataSetHelper.CopyToList(row, 25, list, 1);
			// Only one section number is sent here, followed by a 0.0 limit. Bingo302 sends two
			// section numbers and no limit.
			list.Add( 0.0 ); // limit

			return list;
		}

		/// <summary>
		/// Reads row from list of objects.
		/// </summary>
		/// <param name="row">Row with elements</param>
		/// <param name="list">Source list</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadCashiersRow( DataRow row, IList<object> list )
		{
			//'Hasła operatorów'
			DataSetHelper.CopyToRow(row, 0, list, 0, 3);

			//'Uprawnienia'
			int rights = Convert.ToInt32( list[5] );
			// The padding at list[3..4] is skipped. Later, only the single section number at
			// list[7] is read, and the limit at list[8] is ignored.
			int mask = 1;

			for ( int i=0; i<17; i++ )
			{
				row[ 3+i ] = (rights & mask) == mask;
				mask <<= 1;
			}

			//'Dodatkowe uprawnienia'
			rights = Convert.ToInt32( list[6] );
			mask = 1;

			for ( int i=0; i<5; i++ )
			{
				row[ 20+i ] = (rights & mask) == mask;
				mask <<= 1;
			}

			//'Numery sekcji'
			DataSetHelper.CopyToRow(row, 25, list, 7, 1);
			return true;
		}
		#endregion // Data readers and writers
	}
}
