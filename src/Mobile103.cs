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
    /// Моедль для принтера чеков NEO Mobile 103
    /// </summary>
    public class Mobile103 : Bingo302
    {
        /// <summary>
        /// Конструктор, устанавливает связь с объектом, отвечающим за взаимодействие с устройством и названием устройста.
        /// </summary>
        public Mobile103()
        {
            // This model reuses the Bingo302 link and takes its name.
            strName = Bingo302Link.Create().Name;
        }

        /// <summary>
        /// Свойство для работы с устройством. Переопределяется в классах потомках.
        /// </summary>
        public override Link POSLink
        {
            get
            {
                return Bingo302Link.Create();
            }
        }

        /// <summary>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. Переопределяется в классах потомках.
        /// </summary>
        /// <returns>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. 
        /// </returns>
        public override DeviceVersion[] GetSupportedDevices()
        {
            // Accepts names containing MOBILE whose minor version is below 5.
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("MOBILE") && a.MinorVersion < 5).ToArray();
        }
    }

    /// <summary>
    /// Моедль для принтера чеков NEO Mobile HS EJ 101
    /// </summary>
    public class MobileHSEJ101 : Mobile103
    {
        /// <summary>
        /// Конструктор, устанавливает связь с объектом, отвечающим за взаимодействие с устройством и названием устройста.
        /// </summary>
        public MobileHSEJ101()
        {
            strName = MobileHSEJ101Link.Create().Name;
        }

        /// <summary>
        /// Свойство для работы с устройством. Переопределяется в классах потомках.
        /// </summary>
        public override Link POSLink
        {
            get
            {
                return MobileHSEJ101Link.Create();
            }
        }

        /// <summary>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. Переопределяется в классах потомках.
        /// </summary>
        /// <returns>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. 
        /// </returns>
        public override DeviceVersion[] GetSupportedDevices()
        {
            // Accepts names containing MOBILE HS EJ whose minor version is below 2.
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("MOBILE HS EJ") && a.MinorVersion < 2).ToArray();
        }

        protected override DataTable GetAll(DataTable table, string what)
        {
            if (what == "statusEJ")
            {
                // The reply lines for the EJ status are merged into a single row. Other tabs go to
                // the base model.
                return (table.MergeListsIntoRow(Get(ordersReadAll[what], null)));
            }
            return base.GetAll(table, what);
        }

        protected override bool ReadPrintCfgRow(DataRow row, IList<object> list)
        {
            // Only the first three fields are read, into columns 0..2.
            row.CopyToRow(0, list, 0, 3);
            return true;
        }

        protected override IList<object> WritePrintCfgRow(DataRow row, IList<object> list)
        {
            // Three columns are sent, with a trailing 0 as a fourth field.
            row.CopyToList(0, list, 3);
            list.Add(0);
            return list;
        }
    }
}
