using System;
using System.Collections.Generic;
using System.Data;
using Communication.Core;
using System.Data.Common;
using Communication.Neo;
using Modules.Core;
using log4net;

namespace Modules.NEO
{
    /// <summary>
    /// Delegat metody odczytującej rząd.
    /// </summary>
    /// <param name="row">wiersz z tabeli</param>
    /// <param name="list">odczytane pola</param>
    /// <returns>true w przypadku odczytania prawidłowej liczby pól</returns>
    public delegate Boolean ReadRowProcessDelegate(DataRow row, IList<Object> list);

    /// <summary>
    /// Delegat metody zapisującej rząd.
    /// </summary>
    /// <param name="row">wiersz tabeli</param>
    /// <param name="list">lista pól</param>
    /// <returns>lista pól do wysłania</returns>
    public delegate IList<Object> SendRowProcessDelegate(DataRow row, IList<Object> list);

    /// <summary>
    /// Moduł do obsługi wagi ZENTETO z oprogramowaniem NEO w wersji ej.
    /// </summary>
    public class NeoEJ101 : Neo103
    {
        /// <summary>
        /// konstruktor modułu
        /// </summary>
        public NeoEJ101()
        {
            strName = NeoEJ101Link.Create().Name;
        }

        /// <summary>
        /// właściwość linku komunikacyjnego
        /// </summary>
        public override Link POSLink
        {
            get
            {
                return NeoEJ101Link.Create();
            }
        }

        public override DeviceVersion[] GetSupportedDevices()
        {
            // All device versions of the link are offered, without the "NEO" name filter applied
            // by Neo103.
            return POSLink.SupportedDevices;
        }

        protected override DataTable GetAll(DataTable table, String what)
        {
            // The journal status is read without parameters. All returned records are merged into
            // a single row of the table, and other tables go to Neo103.
            if (what == "statusEJ")
            {
                return DataSetHelper.MergeListsIntoRow(table, Get(ordersReadAll[what], null));
            }
            else
                return base.GetAll(table, what);
        }
    }
}
