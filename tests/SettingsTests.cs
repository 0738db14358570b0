/*
 * xUnit tests of how module classes turn register setting records into document tables and back.
 * They cover tax rates, header lines, cashiers, keys, payment forms, port parameters, barcode
 * formats, time discounts, discounts, named parameter lists and multi-record tables. Each test
 * scripts the register's replies by request name, reads or sends through a module, and compares
 * rows or sent records, so the expected values also serve as worked examples of each conversion.
 */
using System;
using System.Data;
using System.Linq;
using Modules.NEO;
using Stubs;
using Xunit;
using static Tests.Documents;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// A :type*n suffix makes n numbered columns, here rabat0 to rabat13 and narzut0 to
        /// narzut4, as the asserts index them.
        /// </summary>
        private const string Cashiers = "id:i name:s pass:s level:i drawer:i rabat:b*14 narzut:b*5 section:i";
        private const string Keys = "nr:i typ:i ssNrPLU:i ssIlosc:d ssNrFP:i rNumer:i fpNrFP:i oNrOpak:i oIlosc:d oTyp:i fTyp:i fParametr:i"
            + " zrNumer:i rapID:i rapZakres:i rapDziedzina:i rapDzJedenRek:i rapDzPocz:i rapDzKonc:i rapDzGrupa:i rapDzStawka:i rapDzRabat:i pwNrFP:i";

        /// <summary>
        /// Builds the module on the shared document and register and returns only the table that
        /// was read.
        /// </summary>
        private static DataTable Read<T>(DataSet document, Register register, string table) where T : Modules.Core.POSClient, new()
        {
            return Module<T>(document, register).GetAll(document, table).Tables[table];
        }

        [Fact]
        public void ReadsTaxRatesHeaderAndCashiers()
        {
            DataSet document = new DataSet();
            document.AddTable("PTU", "ptu:d*4", new object[] { 0.0, 0.0, 0.0, 0.0 });
            document.AddTable("header", "content:s bold:b underline:b", new object[] { "old", false, false }, new object[] { "old", false, false }, new object[] { "old", true, true });
            document.AddTable("cashiers", Cashiers);
            document.AddTable("remoteLogin", "enabled:b login:s", new object[] { false, "old" });
            // Rates come back divided by 100, so 2300 becomes 23.0, while 65534 and 65535 are
            // expected as 100.0 and 101.0.
            Register register = Register("PTUGet", new object[] { 2300, 800, 65534, 65535 })
                .With("headerGet", new object[] { 5, "SHOP", 4, "STREET" })
                .With("cashiersGet", new object[] { 1, "ANNA", "1234", 1, 0, 5 | 1 << 13, 17, 2 })
                .With("remoteLoginGet", new object[] { true, "SERWIS" });

            DataTable ptu = Read<Neo101>(document, register, "PTU");
            DataTable header = Read<Neo101>(document, register, "header");
            DataRow cashier = Read<Neo101>(document, register, "cashiers").Rows[0];
            // Two other module classes must read remoteLogin the same way.
            DataTable[] logins = { Read<MobileHS201>(document, register, "remoteLogin"), Read<Revo101>(document, register, "remoteLogin") };

            Assert.Equal(new object[] { 23.0, 8.0, 100.0, 101.0 }, ptu.Rows[0].ItemArray);
            // A prefix of 5 yields bold and underline and 4 yields underline only; the third row,
            // with no record, is reset to empty text and false flags.
            Assert.Equal(new object[] { "SHOP", true, true }, header.Rows[0].ItemArray);
            Assert.Equal(new object[] { "STREET", false, true }, header.Rows[1].ItemArray);
            Assert.Equal(new object[] { "", false, false }, header.Rows[2].ItemArray);
            Assert.Equal(new object[] { 1, "ANNA", "1234", 1, 0 }, cashier.ItemArray.Take(5));
            Assert.Equal(new[] { 0, 2, 13 }, Enumerable.Range(0, 14).Where(i => (bool)cashier["rabat" + i]));
            Assert.Equal(new[] { 0, 4 }, Enumerable.Range(0, 5).Where(i => (bool)cashier["narzut" + i]));
            Assert.Equal(2, cashier["section"]);
            Assert.Equal(new[] { "True SERWIS", "True SERWIS" }, logins.Select(login => Lines(login).Single()));
        }

        [Fact]
        public void SendsTaxRatesHeaderAndCashiers()
        {
            DataSet document = new DataSet();
            document.AddTable("PTU", "ptu:d*3", new object[] { 23.0, 100.0, 101.0 });
            document.AddTable("header", "content:s bold:b underline:b", new object[] { "SHOP", true, true }, new object[] { "STREET", false, null });
            // Nineteen flags follow the five leading fields; index 2 is rabat2 and index 15 is
            // narzut1.
            object[] cashier = new object[] { 1, "ANNA", "1234", 1, 0 }.Concat(Enumerable.Range(0, 19).Select(i => (object)(i == 2 || i == 15))).Concat(new object[] { 2 }).ToArray();
            document.AddTable("cashiers", Cashiers, cashier);
            Register register = new Register();
            Neo101 neo = Module<Neo101>(document, register);

            Assert.True(neo.SendAll(document, "PTU").IsSuccess);
            neo.SendAll(document, "header");
            neo.SendAll(document, "cashiers");

            // The tax record starts with a time stamp, and the rates are converted the other way:
            // 23.0 goes out as 2300, and 100.0 and 101.0 as 65534 and 65535.
            Assert.IsType<DateTime>(register.Records["PTUSend"][0][0]);
            Assert.Equal(new object[] { 2300.0, 65534.0, 65535.0 }, register.Records["PTUSend"][0].Skip(1));
            // SHOP with both flags gives 5 and STREET with a null underline gives 0, so null
            // counts as false.
            Assert.Equal(new object[] { 5, "SHOP", 0, "STREET" }, register.Records["headerSend"][0]);
            // The rabat and narzut flags go out as masks, 1 << 2 = 4 and 1 << 1 = 2, before the
            // section.
            Assert.Equal(new object[] { 1, "ANNA", "1234", 1, 0, 4, 2, 2 }, register.Records["cashiersSend"][0]);
        }

        [Fact]
        public void KeysReadByTypeAndSendWithTheirCodes()
        {
            DataSet document = new DataSet();
            document.AddTable("keys", Keys,
                Sparse(23, 0, 1, 1, 0),
                Sparse(23, 0, 2, 1, 1, 2, 10, 3, 1.5, 4, 3),
                Sparse(23, 0, 3, 1, 7, 13, 113, 14, 0, 15, 0, 16, 0),
                Sparse(23, 0, 4, 1, 7, 13, 1, 14, 5, 15, 2, 16, 2, 17, 10, 18, 20),
                Sparse(23, 0, 5, 1, 7, 13, 4, 14, 5, 15, 0, 16, 0, 20, 9));
            // Record layout depends on typ. For 7, the values after nr and typ fill the rap
            // columns; for 4, they fill oNrOpak, oIlosc and oTyp.
            Register register = Register("keysGet", new object[] { 4, 7, 1, 5, 2, 10, 20 }, new object[] { 5, 4, 6, 2.0, 1 });
            Neo101 neo = Module<Neo101>(document, register);

            DataTable keys = neo.GetAll(document, "keys").Tables["keys"];
            neo.SendAll(document, "keys");

            Assert.Equal(new object[] { 4, 7, 1, 5, 2, 10, 20 }, new[] { 0, 1, 13, 14, 15, 17, 18 }.Select(i => keys.Rows[0][i]));
            // The typ-7 reply has no value for rapDzJedenRek, so that column stays null.
            Assert.True(keys.Rows[0].IsNull(16));
            Assert.Equal(new object[] { 6, 2.0, 1 }, keys.Rows[1].ItemArray.Skip(7).Take(3));
            // Five rows go out as four records.
            Assert.Equal(new[] { "100 2 10 1.5 3", "7113 3", "702 4 0 2 5 10 20", "706 5 2 5 0" },
                Lines(register, "keysSend"));
        }

        [Fact]
        public void Bingo401LeavesOutTheCashFormWithNoLimit()
        {
            DataSet document = new DataSet();
            // Two rows share id 1: the one with limit 0 must be left out and the one with limit 50
            // sent, while id 2 goes out despite its 0 limit.
            document.AddTable("payForms", "id:i name:s limit:i flag:b*4 a:i b:i",
                new object[] { 1, "Gotówka", 0, true, false, false, false, 0, 0 },
                new object[] { 1, "GOTÓWKA", 50, true, false, false, false, 0, 0 },
                new object[] { 2, "Karta", 0, true, false, true, true, 1, 2 });
            Register register = new Register();

            Module<Bingo401>(document, register).SendAll(document, "payForms");

            // The four flags are packed into one number: true, false, false, false gives 1, and
            // true, false, true, true gives 1 + 4 + 8 = 13.
            Assert.Equal(new[] { "1 GOTÓWKA 50 1 0 0", "2 Karta 0 13 1 2" }, Lines(register, "payFormsSend"));
            // Sending leaves all three rows in the document.
            Assert.Equal(3, document.Tables["payForms"].Rows.Count);
        }

        [Fact]
        public void PortTypeFiveCarriesATenthField()
        {
            DataSet document = new DataSet();
            // With 1 first, the third and tenth values are left out of the record; after a read
            // with 5 first, the tenth value goes out as well.
            document.AddTable("portParams", "p:i*10", new object[] { 1, 5, 2, 3, 4, 5, 6, 7, 8, 9 });
            Register register = Register("portParamsGet", new object[] { 5, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            Combo101 combo = Module<Combo101>(document, register);
            combo.SendAll(document, "portParams");
            string[] sent = Lines(register, "portParamsSend");

            // Sending the table just read shows what a row with 5 first carries.
            combo.SendAll(combo.GetAll(document, "portParams"), "portParams");

            Assert.Equal(new[] { "1 5 3 4 5 6 7 8" }, sent);
            Assert.Equal(new[] { "5 1 3 4 5 6 7 8 9" }, Lines(register, "portParamsSend"));
        }

        [Fact]
        public void EanFormatsTurnDigitsIntoLettersAndBack()
        {
            DataSet document = new DataSet();
            document.AddTable("formEAN", "id:i format:s");
            Register register = Register("formEANGet", new object[] { 1, "0123456789X" });
            Neo101 neo = Module<Neo101>(document, register);

            DataSet read = neo.GetAll(document, "formEAN");
            neo.SendAll(read, "formEAN");

            // Reading turns the register's digit string into its letter form, and sending must
            // restore the exact original string.
            Assert.Equal("PCIZKk67E_X", read.Tables[0].Rows[0][1]);
            Assert.Equal("0123456789X", register.Records["formEANSend"][0][1]);
        }

        [Fact]
        public void TimeDiscountsSplitIntoDateAndTime()
        {
            DataSet document = new DataSet();
            document.AddTable("timeDiscounts", "a:i b:i c:i fromDate:t fromTime:t toDate:t toTime:t");
            Register register = Register("timeDiscountsGet", new object[] { 1, 2, 3, new DateTime(2026, 5, 1, 8, 30, 45), new DateTime(2026, 5, 31, 20, 15, 0) });
            Neo102 neo = Module<Neo102>(document, register);

            DataSet read = neo.GetAll(document, "timeDiscounts");
            neo.SendAll(read, "timeDiscounts");

            // The register's single value is split into a date column and a time column on the
            // default date, with the seconds dropped; sending joins them again.
            Assert.Equal(new object[] { new DateTime(2026, 5, 1), new DateTime(1, 1, 1, 8, 30, 0), new DateTime(2026, 5, 31), new DateTime(1, 1, 1, 20, 15, 0) },
                read.Tables[0].Rows[0].ItemArray.Skip(3));
            Assert.Equal(new object[] { 1, 2, 3, new DateTime(2026, 5, 1, 8, 30, 0), new DateTime(2026, 5, 31, 20, 15, 0) }, register.Records["timeDiscountsSend"][0]);
        }

        [Fact]
        public void Bingo302DropsDiscountsOfTypeOne()
        {
            DataSet document = new DataSet();
            document.AddTable("discounts", "neoType:i id_unique:i typ:i name:s x:i flags:i value:d wartoscM:d wartoscN:d zNarzutami:b zRabatami:b",
                new object[] { 0, 1, 0, "RABAT", 0, 17, 5.0, null, null, true, false },
                new object[] { 0, 2, 1, "LINIA", 0, 1, 2.0, null, null, false, false },
                new object[] { 0, 3, 2, "KWOTA", 0, null, null, 1.5, 2.5, false, true });
            Register register = Register("discountsGet",
                new object[] { 0, 1, "RABAT", 0, 0, 16, 5.0 }, new object[] { 0, 2, "LINIA", 0, 1, 1, 2.0 }, new object[] { 0, 3, "KWOTA", 0, 2, 1.5, 2.5 });
            Bingo302 bingo = Module<Bingo302>(document, register);

            DataTable read = bingo.GetAll(document, "discounts").Tables[0];
            bingo.SendAll(document, "discounts");

            // The typ-1 row, id 2, is dropped both on read and on send.
            Assert.Equal(new[] { 1, 3 }, read.Rows.Cast<DataRow>().Select(row => (int)row[1]));
            // Read rows take the register's flags, 16, and typ, the record's fifth value, is
            // placed ahead of name. The typ-2 record's last two values fill wartoscM and wartoscN.
            Assert.Equal(new object[] { 0, 1, 0, "RABAT", 0, 16, 5.0 }, read.Rows[0].ItemArray.Take(7));
            Assert.Equal(new object[] { 1.5, 2.5 }, read.Rows[1].ItemArray.Skip(7).Take(2));
            Assert.Equal(new[] { "0 1 RABAT True True 5 True False", "0 3 KWOTA 1.5 2.5 False True" },
                Lines(register, "discountsSend"));
        }

        [Fact]
        public void ReadFromListCapsTheNameCountAndPrefixesNames()
        {
            DataSet document = new DataSet();
            document.AddTable("pcconnParams", "name:s value:i");
            document.AddTable("discntCardAuthCfg", "name:s value:i");
            // The first list declares 5 names but holds two, and only those two are asked for. In
            // the second, the Get reply has no name, so the row takes k from the list.
            Register register = Register("pcconnParamssList", new object[] { 5, "a", "b" })
                .With("pcconnParamsGet", new object[] { "a", 1 }, new object[] { "b", 2 })
                .With("discntCardAuthCfgsList", new object[] { 1, "k", "l" })
                .With("discntCardAuthCfgGet", new object[] { 7 });
            AskedPort port = new AskedPort(register);
            Revo101 revo = new Revo101 { DataSet = document, Port = port };

            DataTable pcconn = revo.GetAll(document, "pcconnParams").Tables[0];
            DataTable cards = revo.GetAll(document, "discntCardAuthCfg").Tables[0];

            Assert.Equal(new[] { "a", "b" }, port.Asked["pcconnParamsGet"].Select(names => names.Single()));
            Assert.Equal(new[] { "a 1", "b 2" }, Lines(pcconn));
            Assert.Equal(new object[] { "k", 7 }, cards.Rows[0].ItemArray);
        }

        [Fact]
        public void Revo101CashierMasksSkipBitSixteen()
        {
            DataSet document = new DataSet();
            document.AddTable("cashiers", "id:i name:s pass:s right:b*17 extra:b*5 a:i b:i c:i",
                new object[] { 1, "ANNA", "1234" }.Concat(Enumerable.Repeat((object)true, 22)).Concat(new object[] { 1, 2, 3 }).ToArray());
            // Reading maps bit 17 to right16 and ignores bit 16, so only right16 is set.
            Register register = Register("cashiersGet", new object[] { 1, "ANNA", "1234", "", "", 1 << 16 | 1 << 17, 31, 1, 2, 3 });
            Revo101 revo = Module<Revo101>(document, register);

            revo.SendAll(document, "cashiers");
            DataRow read = revo.GetAll(document, "cashiers").Tables[0].Rows[0];

            // Sending 17 true rights gives 196607, which is 65535 for bits 0 to 15 plus 131072 for
            // bit 17, skipping bit 16; the five extra flags give 31.
            Assert.Equal(new object[] { 1, "ANNA", "1234", "", "", 196607, 31, 1, 2, 3 }, register.Records["cashiersSend"][0]);
            Assert.Equal(new[] { 16 }, Enumerable.Range(0, 17).Where(i => (bool)read["right" + i]));
        }

        [Fact]
        public void StatusAndDisplayRecordsMergeIntoOneRow()
        {
            DataSet document = new DataSet();
            document.AddTable("status", "s:i*8", new object[8]);
            document.AddTable("displayParams", "d:i*7");
            // Status records merge into one row: 1, 2 and 3 from the first record, then the values
            // after the two leading zeros of the others, 4, 5 and 6. The last two columns stay
            // null.
            Register register = Register("statusGet", new object[] { 1, 2, 3 }, new object[] { 0, 0, 4, 5 }, new object[] { 0, 0, 6 })
                .With("displayParamsGet", new object[] { 1, 2, 3, 4 }, new object[] { 5, 6, 7 });
            Neo101 neo = Module<Neo101>(document, register);

            DataRow status = neo.GetAll(document, "status").Tables[0].Rows[0];
            DataSet display = neo.GetAll(document, "displayParams");
            neo.SendAll(display, "displayParams");

            Assert.Equal(new object[] { 1, 2, 3, 4, 5, 6, DBNull.Value, DBNull.Value }, status.ItemArray);
            Assert.Equal(new object[] { 1, 2, 3, 4, 5, 6, 7 }, display.Tables[0].Rows[0].ItemArray);
            // Display parameters are joined into one seven-column row and split back into records
            // of four and three values on send.
            Assert.Equal(new[] { "1 2 3 4", "5 6 7" }, Lines(register, "displayParamsSend"));
        }
    }
}
