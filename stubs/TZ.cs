// Stand-in for the maker's time-zone libraries (ZALTEVAN.Evolution.Types.TZ,
// ZALTEVAN.Evolution.TZ.Services and .Storage, not available here): services that read the time-zone
// shifts, and the shifts of a zone class, over ODBC from the tables tbTZShift and tbTZCustomShift
// (stubs/db/schema.sql).
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Threading.Tasks;
using ZALTEVAN.Core;
using ZALTEVAN.Core.Logging;
using ZALTEVAN.Evolution.TZ.Services.Storage;
using ZALTEVAN.Evolution.Types.TZ;

namespace ZALTEVAN.Evolution.Types.TZ
{
    public class TZShift_Id
    {
        private readonly long id;

        public TZShift_Id(long id)
        {
            this.id = id;
        }

        public long Value()
        {
            return id;
        }
    }

    /// <summary>A time-zone shift: its id, Olson name and offset from UTC in minutes.</summary>
    public class TZShift
    {
        public TZShift_Id Id { get; internal set; }
        public string OlsonName { get; internal set; }
        public int UtcOffsetMinutes { get; internal set; }
    }

    /// <summary>A shift as offered to the zones of a zone class.</summary>
    public class TZCustomShift : TZShift
    {
    }

    public class TZCustomZoneNameClass
    {
        public string Name { get; private set; }

        public TZCustomZoneNameClass(string name)
        {
            Name = name;
        }
    }

    public class TZList<T>
    {
        public List<T> List { get; internal set; }
    }
}

namespace ZALTEVAN.Evolution.TZ.Services.Storage
{
    /// <summary>Reads the shift tables of the database behind connectionString.</summary>
    public class TZSQLStorage
    {
        private const string Columns = "SELECT s.idTZShift, s.sOlsonName, s.nUtcOffset FROM tbTZShift s ";
        private readonly string connectionString;

        public TZSQLStorage(string connectionString, string name)
        {
            this.connectionString = connectionString;
        }

        internal List<T> Read<T>(string where, params object[] values) where T : TZShift, new()
        {
            using (var connection = new OdbcConnection(connectionString))
            using (var command = new OdbcCommand(Columns + where + " ORDER BY s.idTZShift", connection))
            {
                foreach (var value in values)
                    command.Parameters.AddWithValue("p" + command.Parameters.Count, value);
                connection.Open();
                var shifts = new List<T>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        shifts.Add(new T { Id = new TZShift_Id(System.Convert.ToInt64(reader[0])), OlsonName = reader.GetString(1), UtcOffsetMinutes = System.Convert.ToInt32(reader[2]) });
                return shifts;
            }
        }
    }
}

namespace ZALTEVAN.Evolution.TZ.Services
{
    public class TZConfiguration
    {
        public static TZConfiguration Create()
        {
            return new TZConfiguration();
        }
    }

    public class TZServiceFactory
    {
        private readonly TZSQLStorage storage;

        private TZServiceFactory(TZSQLStorage storage)
        {
            this.storage = storage;
        }

        public static TZServiceFactory Create(TZConfiguration configuration, TZSQLStorage storage, ILogger logger)
        {
            return new TZServiceFactory(storage);
        }

        public GetTZShift GetTZShiftService() => new GetTZShift(storage);
        public GetTZShiftList GetTZListService() => new GetTZShiftList(storage);
        public GetCustomTZShift GetCustomTZShift() => new GetCustomTZShift(storage);
        public GetCustomTZShiftList GetCustomTZShiftList() => new GetCustomTZShiftList(storage);
    }

    /// <summary>A shift by id or by Olson name; null when there is none.</summary>
    public class GetTZShift
    {
        private readonly TZSQLStorage storage;
        internal GetTZShift(TZSQLStorage storage) { this.storage = storage; }

        public Task<TZShift> Apply(TZShift_Id id) => Task.Run(() => storage.Read<TZShift>("WHERE s.idTZShift = ?", id.Value()).FirstOrDefault());

        public Task<TZShift> Apply(string olsonName) => Task.Run(() => storage.Read<TZShift>("WHERE s.sOlsonName = ?", olsonName).FirstOrDefault());
    }

    public class GetTZShiftList
    {
        private readonly TZSQLStorage storage;
        internal GetTZShiftList(TZSQLStorage storage) { this.storage = storage; }

        public Task<TZList<TZShift>> Apply(Nothing nothing) => Task.Run(() => new TZList<TZShift> { List = storage.Read<TZShift>("") });
    }

    /// <summary>A shift of a zone class, by id or by Olson name; null when the class has none.</summary>
    public class GetCustomTZShift
    {
        private const string InClass = "WHERE EXISTS (SELECT 1 FROM tbTZCustomShift c WHERE c.idTZShift = s.idTZShift AND c.sZoneNameClass = ?) AND ";
        private readonly TZSQLStorage storage;
        internal GetCustomTZShift(TZSQLStorage storage) { this.storage = storage; }

        public Task<TZCustomShift> Apply(TZCustomZoneNameClass zoneClass, TZShift_Id id) =>
            Task.Run(() => storage.Read<TZCustomShift>(InClass + "s.idTZShift = ?", zoneClass.Name, id.Value()).FirstOrDefault());

        public Task<TZCustomShift> Apply(TZCustomZoneNameClass zoneClass, string olsonName) =>
            Task.Run(() => storage.Read<TZCustomShift>(InClass + "s.sOlsonName = ?", zoneClass.Name, olsonName).FirstOrDefault());
    }

    /// <summary>The shifts of a zone class, plus the shift whose id is forced in.</summary>
    public class GetCustomTZShiftList
    {
        private readonly TZSQLStorage storage;
        internal GetCustomTZShiftList(TZSQLStorage storage) { this.storage = storage; }

        public Task<TZList<TZCustomShift>> Apply(TZCustomZoneNameClass zoneClass, TZShift_Id forceIncludeId) =>
            Task.Run(() => new TZList<TZCustomShift>
            {
                List = storage.Read<TZCustomShift>("WHERE s.idTZShift = ? OR EXISTS (SELECT 1 FROM tbTZCustomShift c WHERE c.idTZShift = s.idTZShift AND c.sZoneNameClass = ?)",
                    forceIncludeId.Value(), zoneClass.Name)
            });
    }
}
