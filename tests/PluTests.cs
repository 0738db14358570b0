/*
 * xUnit tests of PLU handling across several module classes, each driving a module against a
 * Register whose replies are scripted per request name with With. Read tests check how one
 * register record spreads over the PLU, barcode and set tables. Send tests check which records
 * each PLU row produces and which table row a refusal reports. Import, view and inheritance tests
 * work on the document alone, and expected lines list a row's or record's fields separated by
 * spaces.
 */
using System;
using System.Data;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using Communication.Core;
using Modules.Core;
using Modules.NEO;
using Stubs;
using Xunit;
using static Tests.Documents;

namespace Tests
{
    public class PluTests
    {
        /// <summary>
        /// Space-separated name:type pairs for the fourteen columns, in the order PluRow fills
        /// them.
        /// </summary>
        private const string Plu = "id_unique:i name:s KodKreskowy:s price:d typ:i minMagazyn:d packNr:i jmNr:i rabat:i groupNR:i ptu:i plu_formatIlosci:i constPrice:b rabat_flaga:i";

        private static DataSet Document(params object[][] plus)
        {
            DataSet document = new DataSet();
            // Keying on id_unique makes a second import of the same id fail, which the import test
            // relies on.
            document.AddTable("PLUcodes", Plu, plus).PrimaryKey = new[] { document.Tables["PLUcodes"].Columns[0] };
            document.AddTable("PLUEAN", "id_unique:i KodKreskowy:s");
            document.AddTable("PLUZestaw", "id_unique:i numer:i ilosc:d cena:d");
            return document;
        }

        private static DataSet Revo101Document()
        {
            DataSet document = new DataSet();
            // This layout adds multipack, PLU number and note columns and a price per barcode, and
            // sets no primary key.
            document.AddTable("PLUcodes", Plu + " wielopakIlosc:d PLUNr:i notatnik:s");
            document.AddTable("PLUEAN", "id_unique:i KodKreskowy:s price:d");
            document.AddTable("PLUZestaw", "id_unique:i numer:i ilosc:d cena:d");
            return document;
        }

        private static object[] PluRow(int id, int type, int ptu = 0, string barcode = "590")
        {
            // Values follow the Plu column order; only id, type, tax index and barcode vary, and
            // the name is always PLU followed by the id.
            return new object[] { id, "PLU" + id, barcode, 3.5, type, 0.0, 0, 1, 0, 1, ptu, 0, false, 0 };
        }

        [Fact]
        public void ReadsPlusWithTheirBarcodesAndSets()
        {
            DataSet document = Document();
            // After its fourteen PLU fields, the first record carries 2, E1, E2, which the read
            // turns into two PLUEAN rows for id 1. The second, shorter record is a type-1 set, so
            // its id 3 is sent in a PLUZestawGet request.
            Register register = Register("PLUcodesGet",
                    new object[] { 1, "CHLEB", "590", 3.5, 0, 0.0, 0, 1, 0, 1, 0, 0, false, 0, 2, "E1", "E2" },
                    new object[] { 3, "SET", "", 0.0, 1, 2, true, 4 })
                .With("PLUZestawGet", new object[] { 3, 1, 1.0, 3.2, 2, 2.0, 2.8, 9 })
                .With("PLUcodesGetRange", new object[] { 2, "MLEKO", "591", 2.99, 0, 0.0, 0, 1, 0, 1, 1, 0, false, 0, 0 });
            // The wrapper keeps the arguments of each request by name in Asked, so the test can
            // check what was asked.
            AskedPort port = new AskedPort(register);
            Neo101 neo = new Neo101 { DataSet = document, Port = port };

            DataSet read = neo.GetAll(document, "PLUcodes");
            DataSet range = neo.GetRange(document, 2, 5, "PLUcodes");

            // Fields that the short set record lacks stay empty, as the run of blanks in the
            // second line shows.
            Assert.Equal(new[] { "1 CHLEB 590 3.5 0 0 0 1 0 1 0 0 False 0", "3 SET  0 1       2 True 4" }, Lines(read.Tables["PLUcodes"]));
            Assert.Equal(new[] { "1 E1", "1 E2" }, Lines(read.Tables["PLUEAN"]));
            // The set reply after id 3 becomes the components (1, 1.0, 3.2) and (2, 2.0, 2.8); its
            // trailing 9 lands in no row.
            Assert.Equal(new[] { "3 1 1 3.2", "3 2 2 2.8" }, Lines(read.Tables["PLUZestaw"]));
            Assert.Equal(3, port.Asked["PLUZestawGet"].Single()[0]);
            // The range bounds go to the register as the request's two arguments, and a range read
            // asks for no sets.
            Assert.Equal(new object[] { 2, 5 }, port.Asked["PLUcodesGetRange"].Single());
            Assert.Equal(new[] { "MLEKO" }, range.Tables["PLUcodes"].Rows.Cast<DataRow>().Select(row => row["name"]));
            Assert.Empty(range.Tables["PLUZestaw"].Rows);
        }

        [Fact]
        public void Revo101ReadsBarcodePricesAndMultipacks()
        {
            DataSet document = Revo101Document();
            Register register = Register("PLUcodesGet",
                    new object[] { 1, "CHLEB", "590", 3.5, 0, 0.0, 0, 1, 0, 1, 0, 0, false, 0, 2, "E1", "E2", "note" },
                    new object[] { 5, "PACK", "595", 18.0, 3, 0.0, 0, 6.0, 1, 7, 8, 2, 0, true, 1, "pack" })
                .With("BarcodePriceGet", new object[] { true, 2.5 }, new object[] { false, 9.9 });
            Revo101 revo = Module<Revo101>(document, register);

            DataSet read = revo.GetAll(document, "PLUcodes");

            // Price replies pair with barcodes in order: (true, 2.5) gives E1 its price, while
            // (false, 9.9) leaves E2 at 0.
            Assert.Equal(new[] { "1 E1 2.5", "1 E2 0" }, Lines(read.Tables["PLUEAN"]));
            Assert.Equal("1 CHLEB 590 3.5 0 0 0 1 0 1 0 0 False 0   note", Lines(read.Tables["PLUcodes"])[0]);
            // The type-3 record carries 6.0 and 1 after packNr; the expected row moves them to
            // wielopakIlosc and PLUNr and leaves groupNR empty.
            Assert.Equal("5 PACK 595 18 3 0 0 7 8  2 0 True 1 6 1 pack", Lines(read.Tables["PLUcodes"])[1]);
        }

        [Fact]
        public void Revo101LeavesBarcodesEmptyWhenThePricesDoNotMatch()
        {
            MemoryAppender log = new MemoryAppender();
            // The module assembly's log events must be captured before the read, because the
            // mismatch is only visible as a logged error.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(POSClient).Assembly), log);
            DataSet document = Revo101Document();
            // The record declares two barcodes but only one price reply follows, so the read keeps
            // the PLU, drops both barcodes and logs an error.
            Register register = Register("PLUcodesGet", new object[] { 1, "CHLEB", "590", 3.5, 0, 0.0, 0, 1, 0, 1, 0, 0, false, 0, 2, "E1", "E2", "" })
                .With("BarcodePriceGet", new object[] { true, 2.5 });

            DataSet read = Module<Revo101>(document, register).GetAll(document, "PLUcodes");

            Assert.Empty(read.Tables["PLUEAN"].Rows);
            Assert.Single(read.Tables["PLUcodes"].Rows);
            Assert.Contains(log.GetEvents(), logged => logged.Level == log4net.Core.Level.Error);
        }

        [Fact]
        public void SendsPlusBarcodesAndSetsAndReportsTheRefusedRow()
        {
            // Two plain PLUs, one set with id 3 and one type-5 row with id 9; the type-5 row
            // appears in none of the three checked record lists.
            DataSet document = Document(PluRow(1, 0), PluRow(3, 1), PluRow(2, 0), PluRow(9, 5));
            document.Tables["PLUEAN"].Rows.Add(1, "E1");
            document.Tables["PLUEAN"].Rows.Add(1, "E2");
            document.Tables["PLUZestaw"].Rows.Add(3, 1, 1.0, 3.2);
            Register register = new Register();
            Neo101 neo = Module<Neo101>(document, register);

            Assert.True(neo.SendAll(document, "PLUcodes").IsSuccess);
            Assert.Equal(new[] { "1 PLU1 590 3.5 0 0 1 0 1 0 0 False 0 False", "2 PLU2 590 3.5 0 0 1 0 1 0 0 False 0 False" }, Lines(register, "PLUcodesSend"));
            // Both barcodes of PLU 1 travel in one record, after the PLU's own barcode.
            Assert.Equal(new[] { "1 590 E1 E2" }, Lines(register, "PLUEANSend"));
            Assert.Equal(new[] { "3 PLU3 590 0 0 1 0 False 1 1 3.2" }, Lines(register, "PLUZestawSend"));

            // The reported number matches the 1-based table position of the PLU whose record was
            // refused: the only set record belongs to id 3, the second row, which gives 2 below.
            register.Refuse["PLUcodesSend"] = 2;
            Assert.Equal(3, neo.SendAll(document, "PLUcodes").Exchanges);
            register.Refuse["PLUcodesSend"] = 0;
            Assert.Equal(0, neo.SendAll(document, "PLUcodes").Exchanges);
            register.Refuse.Clear();
            register.Refuse["PLUZestawSend"] = 1;
            Assert.Equal(2, neo.SendAll(document, "PLUcodes").Exchanges);

            DataTable selected = document.Tables["PLUcodes"].Clone();
            selected.ImportRow(document.Tables["PLUcodes"].Rows[1]);
            // SendSelected reports positions within the selected table, so the refused set, its
            // only row, gives 1.
            Assert.Equal(1, neo.SendSelected(document, selected, "PLUcodes").Exchanges);
            register.Refuse.Clear();
            selected.Rows[0].Delete();
            selected.ImportRow(document.Tables["PLUcodes"].Rows[2]);
            Assert.True(neo.SendSelected(document, selected, "PLUcodes").IsSuccess);
            // Only the row imported after the deletion is expected among the PLU records.
            Assert.Equal(new[] { "2 PLU2 590 3.5 0 0 1 0 1 0 0 False 0 False" }, Lines(register, "PLUcodesSend"));

            // A refused barcode or barcode price record reports the row of the PLU that carries it.
            document.Tables["PLUcodes"].Columns.Add("notatnik", typeof(string));
            // These columns give the document the same layout as Revo101Document, so the same data
            // serves Neo102 and Revo101.
            document.Tables["PLUEAN"].Columns.Add("price", typeof(double));
            document.Tables["PLUEAN"].Rows.Clear();
            foreach (string barcode in new[] { "E3", "E4", "E5" })
                document.Tables["PLUEAN"].Rows.Add(2, barcode, 1.5);
            // All three barcodes belong to PLU 2, the third row, so either refusal reports 3.
            register.Refuse["PLUEANSend"] = 1;
            Assert.Equal(3, Module<Neo102>(document, register).SendAll(document, "PLUcodes").Exchanges);
            register.Refuse.Clear();
            register.Refuse["BarcodePriceSet"] = 3;
            Assert.Equal(3, Module<Revo101>(document, register).SendAll(document, "PLUcodes").Exchanges);
        }

        [Fact]
        public void Neo102SendsEPlusInTheirOwnBatch()
        {
            // Type-2 rows go to their own EPLUSend batch, so PLUcodesSend carries PLU 1 alone.
            DataSet document = Document(PluRow(1, 0), PluRow(2, 2), PluRow(3, 2));
            document.Tables["PLUcodes"].Columns.Add("ePLUNr", typeof(int));
            document.Tables["PLUcodes"].Columns.Add("notatnik", typeof(string));
            document.Tables["PLUcodes"].Rows[2]["ePLUNr"] = 7;
            Register register = new Register();
            Neo102 neo = Module<Neo102>(document, register);

            Assert.True(neo.SendAll(document, "PLUcodes").IsSuccess);
            register.Refuse["EPLUSend"] = 2;
            CommResult refused = neo.SendAll(document, "PLUcodes");

            Assert.Single(register.Records["PLUcodesSend"]);
            // Row 2 has no ePLUNr, and the blank in its line shows that it is sent empty.
            Assert.Equal(new[] { "2 PLU2 590 1 0 1 0  0 ", "3 PLU3 590 1 0 1 0 7 0 " }, Lines(register, "EPLUSend"));
            // Refusing the second e-PLU record reports row 3, its position in the PLU table.
            Assert.Equal(3, refused.Exchanges);
        }

        [Fact]
        public void Revo101ComputesPluStatistics()
        {
            DataSet document = Document();
            document.AddTable("pluStats", "plu:i name:s group:s value:d count:d average:d share:d");
            // Stats records give plu, value and count. The expected average is value over count,
            // 30 / 4 = 7.5, or 0 when count is 0. Share is value over the 120 total in percent, so
            // 30 / 120 = 25.
            Register register = Register("PLUcodesGet", new object[] { 1, "CHLEB", 4 }, new object[] { 2, "MLEKO", 5 })
                .With("PLUSTATREAD", new object[] { 1, 30.0, 4.0 }, new object[] { 2, 90.0, 0.0 });
            AskedPort port = new AskedPort(register);
            Revo101 revo = new Revo101 { DataSet = document, Port = port };

            DataTable stats = revo.GetAll(document, "pluStats").Tables[0];
            // The plain read sends false as the second request argument, while pluStatsZero sends
            // true and must yield the same rows.
            Assert.Equal(false, port.Asked["PLUSTATREAD"][0][1]);
            DataTable zeroed = revo.GetAll(document, "pluStatsZero").Tables[0];

            Assert.Equal(new[] { "1 CHLEB 4 30 4 7.5 25", "2 MLEKO 5 90 0 0 75" }, Lines(stats));
            Assert.Equal(Lines(stats), Lines(zeroed));
            Assert.Equal(new object[] { 2, true }, port.Asked["PLUSTATREAD"][1]);
        }

        [Fact]
        public void ImportCutsTextsEmptiesZeroBarcodesAndCountsRefusedRows()
        {
            DataSet document = Document();
            // A three-character limit makes the name PLU1 arrive as PLU.
            document.Tables["PLUcodes"].Columns["name"].MaxLength = 3;
            // Keying PLUEAN on the barcode makes E1 for PLU 2 clash with the existing E1.
            document.Tables["PLUEAN"].PrimaryKey = new[] { document.Tables["PLUEAN"].Columns[1] };
            document.Tables["PLUEAN"].Rows.Add(1, "E1");
            Neo101 neo = Module<Neo101>(document, new Register());

            DataRow plu = document.Tables["PLUcodes"].NewRow();
            // The all-zero barcode is expected to be stored empty.
            plu.ItemArray = PluRow(1, 0, 0, "0000000000000");
            DataRow again = document.Tables["PLUcodes"].NewRow();
            again.ItemArray = PluRow(1, 0);
            DataRow ean = document.Tables["PLUEAN"].NewRow();
            ean.ItemArray = new object[] { 2, "E1" };

            Assert.True(neo.ImportRow(plu, "PLUcodes"));
            Assert.False(neo.ImportRow(again, "PLUcodes"));
            Assert.False(neo.ImportRow(ean, "PLUEAN"));

            Assert.Equal(new object[] { "PLU", "" }, document.Tables["PLUcodes"].Rows[0].ItemArray.Skip(1).Take(2));
            Assert.Single(document.Tables["PLUcodes"].Rows);
            Assert.Equal(2, neo.GetWarningsCount("PLUcodes"));
            Assert.Equal(1, neo.GetWarningsCount("PLUEAN"));
            Assert.Equal(2, neo.GetInfosCount("PLUcodes"));
        }

        [Fact]
        public void PluViewShowsTaxLettersPricesAndSetPlaceholders()
        {
            // Both rows use tax index 1. The view shows it as B with two-decimal prices, while the
            // set row, type 1, shows dashes in both columns.
            DataSet document = Document(PluRow(1, 0, 1), PluRow(3, 1, 1));
            Neo101 neo = Module<Neo101>(document, new Register());
            ColumnDefinition[] columns = new[] { "name", "ptu", "price" }.Select(name => new ColumnDefinition { Name = name, ColumnName = name }).ToArray();

            DataTable view = neo.GetPLUView(document.Tables["PLUcodes"], columns);

            Assert.Equal(new[] { "PLU1 B 3.50", "PLU3 -- --------" }, Lines(view));
        }

        [Fact]
        public void InheritingKeepsTheTablesTheModelLists()
        {
            DataSet document = new DataSet();
            document.AddTable("PTU", "ptu:d", new object[] { 23.0 });
            document.AddTable("formEAN", "id:i format:s", new object[] { 1, "PCI" });
            document.AddTable("PLUEAN", "id_unique:i KodKreskowy:s", new object[] { 1, "E1" });
            // Clone copies structure only, so the source tables hold just the rows added below.
            DataSet source = document.Clone();
            source.Tables["PTU"].Rows.Add(8.0);
            source.Tables["formEAN"].Rows.Add(2, "ZK");
            source.Tables["PLUEAN"].Rows.Add(2, "E2");
            MobileHS201 mobile = Module<MobileHS201>(document, new Register());

            mobile.InheritTables(source);

            // PTU takes the source rows, while formEAN and PLUEAN keep the document's own.
            Assert.Equal(new[] { "8" }, Lines(document.Tables["PTU"]));
            Assert.Equal(new[] { "1 PCI" }, Lines(document.Tables["formEAN"]));
            Assert.Equal(new[] { "1 E1" }, Lines(document.Tables["PLUEAN"]));
        }
    }
}
