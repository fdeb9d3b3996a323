using System.Globalization;
using LorsaRa.Data.DataSets;

namespace LorsaRa.Data
{
    /// <summary>
    /// A data source kept in a text file of records, one a line, whose first line names the
    /// columns. Values are separated by the list separator of the culture. Each query reads the
    /// file and builds one item a record, filled by the <see cref="DataSetProcessors"/> of its type.
    /// </summary>
    public class CsvDataSource : DataSource
    {
        private readonly CultureInfo _culture;

        public CsvDataSource(CultureInfo culture)
        {
            _culture = culture ?? CultureInfo.InvariantCulture;
        }

        public string FileName { get; set; }

        public IList<IDataSetProcessor> DataSetProcessors { get; } = new List<IDataSetProcessor>();

        public override string Name => Path.GetFileNameWithoutExtension(FileName);

        public override Version Version => null;

        public override IQueryable<T> Query<T>()
        {
            IDataSetProcessor[] processors = DataSetProcessors.Where(p => p.ItemType == typeof(T)).ToArray();
            List<T> items = new List<T>();

            if (processors.Length == 0 || !GetIsAvailable())
            {
                return items.AsQueryable();
            }

            string separator = _culture.TextInfo.ListSeparator;
            string[] lines = File.ReadAllLines(FileName);
            if (lines.Length == 0)
            {
                return items.AsQueryable();
            }

            string[] columns = lines[0].Split(separator).Select(c => c.Trim()).ToArray();

            foreach (string line in lines.Skip(1).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                string[] values = line.Split(separator);
                Dictionary<string, string> record = new Dictionary<string, string>();
                for (int i = 0; i < columns.Length && i < values.Length; i++)
                {
                    record[columns[i]] = values[i].Trim();
                }

                T item = System.Activator.CreateInstance<T>();
                foreach (IDataSetProcessor processor in processors)
                {
                    processor.Process(item, record);
                }
                items.Add(item);
            }
            return items.AsQueryable();
        }

        protected override bool GetIsAvailable()
        {
            return !string.IsNullOrEmpty(FileName) && File.Exists(FileName);
        }
    }
}
