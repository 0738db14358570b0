/*
 * xUnit checks on the module classes as a set. Every non-abstract POSClient subclass is created by
 * reflection, and the tests assert that each one lists at least one model and that no display name
 * is claimed twice. They also check which class takes certain names and which cable schemas two
 * modules describe.
 */
using System;
using System.Linq;
using Modules.Core;
using Modules.NEO;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Unlike the host program, this keeps reflection order and builds the array at once, so
        /// each call creates new instances.
        /// </summary>
        private static POSClient[] Modules()
        {
            return typeof(Neo101).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(POSClient)) && !type.IsAbstract)
                .Select(type => (POSClient)Activator.CreateInstance(type)).ToArray();
        }

        [Fact]
        public void EachModelIsTakenByOneModuleClass()
        {
            var taken = Modules().SelectMany(module => module.GetSupportedDevices()
                .Select(device => new { device.DisplayName, Module = module.GetType().Name })).ToList();

            Assert.All(Modules(), module => Assert.NotEmpty(module.GetSupportedDevices()));
            // Equal counts mean no display name occurs twice, whether across two classes or within
            // one.
            Assert.Equal(taken.Count, taken.Select(model => model.DisplayName).Distinct().Count());
            Assert.Equal("Bingo302", taken.Single(model => model.DisplayName == "BINGO HS 3.02").Module);
            Assert.Equal("Bingo303", taken.Single(model => model.DisplayName == "BINGO HS 3.03").Module);
            Assert.Equal("NeoXLEJ301", taken.Single(model => model.DisplayName == "NEO XL 3.02").Module);
            Assert.Equal("NeoXLEJ301", taken.Single(model => model.DisplayName == "NEO XL EJ 3.01").Module);
            Assert.Equal("FawagLite101", taken.Single(model => model.DisplayName == "BINGO HS EJ FAWAG LITE 1.03").Module);
            Assert.Equal("Combo101", taken.Single(model => model.DisplayName == "COMBO 1.01").Module);
            // The true argument also accepts the attribute when it is declared on a base class.
            Assert.True(typeof(Neo101).IsDefined(typeof(AvailableInLiteAttribute), true));
        }

        [Fact]
        public void ModulesDescribeTheirCables()
        {
            var neo = new Neo101().CableSchemas.Single();
            var bingo = new Bingo302().CableSchemas;

            Assert.Equal("Komputer", neo.Name);
            Assert.Contains("NEO oraz COMBO", neo.Description);
            // The first four bytes of the picture must be the ASCII GIF signature.
            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(neo.Picture, 0, 4));
            Assert.Equal(new[] { "Komputer", "Skaner", "Waga Angel", "Waga Berkel" }, bingo.Select(schema => schema.Name));
            Assert.All(bingo, schema => Assert.NotEmpty(schema.Picture));
        }
    }
}
