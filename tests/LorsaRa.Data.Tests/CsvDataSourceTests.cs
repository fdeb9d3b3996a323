/*
 * Reads a semicolon-separated file with a header row into Area items. Each column is mapped to a
 * property by its own processor, and one processor converts the text with a custom converter.
 */
using System.Globalization;
using LorsaRa.Data.DataSets;

namespace LorsaRa.Data.Tests
{
    public class CsvDataSourceTests
    {
        public class Area
        {
            public string Name { get; set; }

            public double WinterTemperature { get; set; }
        }

        [Fact]
        public void RecordsFillTheItemsThroughTheProcessorsOfTheirColumns()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // The last record lacks the third column, and the Other column has no processor, yet
            // both records still produce items.
            File.WriteAllLines(fileName, new[] { "Area;WinterTemperature;Other", "Praha;-12;x", "Brno;-13" });
            try
            {
                CsvDataSource source = new CsvDataSource(new CultureInfo("cs")) { FileName = fileName };
                source.DataSetProcessors.Add(new PropertyDataSetProcessor<Area> { ColumnName = "Area", PropertyName = nameof(Area.Name) });
                // The converter turns the raw column text into kelvin. The value -13 is parsed
                // invariantly and 273.15 is added, giving 260.15.
                source.DataSetProcessors.Add(new PropertyDataSetProcessor<Area>
                {
                    ColumnName = "WinterTemperature",
                    PropertyName = nameof(Area.WinterTemperature),
                    ValueConverter = v => 273.15 + double.Parse((string)v, CultureInfo.InvariantCulture)
                });

                Area[] areas = source.Query<Area>().ToArray();

                Assert.Equal(new[] { "Praha", "Brno" }, areas.Select(a => a.Name));
                Assert.Equal(260.15, areas[1].WinterTemperature, 6);
                // No processor targets string, so that query gives nothing.
                Assert.Empty(source.Query<string>());
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
