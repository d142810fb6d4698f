using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Odbc;
using System.Linq;
using Dapper;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class Campanya
    {
        private long _idArgumentario;
        private Argumentario _argumentario;
        private Finales _finales;
        private List<ScheduleCondition> _lstScheduleConditions = new List<ScheduleCondition>();
        private bool _bScheduleConditionsLoaded;
        private long _idSchedule;

        public long IdCampanya { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public int Tipo { get; set; }

        internal long IdArgumentario
        {
            get { return _idArgumentario; }
            set
            {
                // Dropping the cached script forces the Argumentario getter to load the one for
                // the new id.
                _idArgumentario = value;
                _argumentario = null;
            }
        }

        public Argumentario Argumentario
        {
            get
            {
                // Ids of zero or below, such as the -1 of the default campaign, mean no script and
                // give null rather than a database load.
                if (IdArgumentario > 0)
                {
                    return _argumentario ?? (_argumentario = new Argumentario(IdArgumentario));
                }
                return null;
            }

            private set { _argumentario = value; }
        }

        public Finales Finales
        {
            // Created on first access from the current IdCampanya; a later Load with another id
            // does not reset it.
            get { return _finales ?? (_finales = new Finales(IdCampanya)); }
            private set { _finales = value; }
        }

        public void LoadScheduleConditions()
        {
            // Clearing first keeps a reload from appending the conditions a second time.
            _lstScheduleConditions.Clear();
            _bScheduleConditionsLoaded = false;

            try
            {
                using (OdbcConnection conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    //Obtenemos el schedule de la campaña
                    conn.Open();
                    string sSql = string.Format(@"SELECT idSchedule
                                      from campanya 
                                      WHERE IDCAMPANYA={0}", IdCampanya);

                    // The column is read as nullable decimal because a NULL idSchedule must map to
                    // 0, meaning no schedule; SingleOrDefault throws if more than one campaign row
                    // matches.
                    var idSchedule = conn.Query<decimal?>(sSql).SingleOrDefault();
                    if (idSchedule == null)
                    {
                        _idSchedule = 0;
                    }
                    else
                    {
                        _idSchedule = (long)idSchedule;
                    }

                    //Cargamos todas las condiciones del schedule
                    if (_idSchedule > 0)
                    {
                        sSql = string.Format(
                            @"SELECT sc.idScheduleCondition
                                              ,sc.idSchedule
                                              ,sc.Type
                                              ,sc.DateStart
                                              ,sc.DateFinish
                                              ,sc.TimeStart
                                              ,sc.TimeFinish
                                              ,sc.Month
                                              ,sc.MonthStart
                                              ,sc.MonthFinish
                                              ,sc.MonthDay
                                              ,sc.MonthDayStart
                                              ,sc.MonthDayFinish
                                              ,sc.WeekDay
                                              ,sc.WeekDayStart
                                              ,sc.WeekDayFinish
                                      from tbScheduleConditions sc where sc.idSchedule={0}", _idSchedule);

                        foreach (var condition in conn.Query(sSql))
                        {
                            _lstScheduleConditions.Add(new ScheduleCondition(condition));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logged here and rethrown so the caller still sees the failure.
                Traces.Error(ex);
                throw;
            }

            // Set only after both queries succeed; on an exception the list stays partly filled
            // and the flag stays false, so the next IsCampaignOn call reloads from scratch.
            _bScheduleConditionsLoaded = true;
        }

        /// <summary>
        /// Conditions are loaded lazily on first use and cached; call LoadScheduleConditions again
        /// to see later database changes.
        /// </summary>
        public bool IsCampaignOn(System.DateTime fecha, System.DateTime? hora)
        {
            if (_bScheduleConditionsLoaded == false)
            {
                LoadScheduleConditions();
            }

            //Si no tiene schedule, siempre está activa
            if (_idSchedule == 0)
            {
                return true;
            }

            bool bInTargetTime = false;

            foreach (var condition in _lstScheduleConditions)
            {
                //Si no cumple una condición se devuelve NO TARGET
                if (condition.Type == ScheduleCondition.ScheduleConditionType.DEFAULT && condition.IsActive(fecha, hora) == false)
                {
                    return false;
                }

                //De momento basta con una regla de IN_TARGET
                if (condition.Type == ScheduleCondition.ScheduleConditionType.IN_TARGET && bInTargetTime == false)
                {
                    bInTargetTime = condition.IsActive(fecha, hora);
                }
            }

            // With a schedule but no IN_TARGET condition (or no conditions at all), this is false,
            // so the campaign is off.
            return bInTargetTime;
        }

        internal Campanya()
        {
            LoadDefaultCampanya();
        }

        internal Campanya(long idCampanya)
        {
            Load(idCampanya);
        }

        internal Campanya(Campanya campanya)
        {
            Load(campanya);
        }

        internal Campanya(
            long idCampanya,
            string nombre,
            string descripcion,
            int tipo,
            long idArgumentario
            )
        {
            Load(
                idCampanya,
                nombre,
                descripcion,
                tipo,
                idArgumentario
                );
        }

        internal void Load(Campanya campanya)
        {
            // A null source resets this instance to the default values instead of throwing.
            if (campanya == null)
            {
                LoadDefaultCampanya();
                return;
            }

            Load(
                campanya.IdCampanya,
                campanya.Nombre,
                campanya.Descripcion,
                campanya.Tipo,
                campanya.IdArgumentario
                );
        }

        internal void Load(long idCampanya)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    string sSql = string.Format(@"SELECT 
	                                    IdCampanya,
	                                    Nombre,
	                                    Descripcion,
	                                    TIPOCAMPANYA AS Tipo,
	                                    IDSCRIPT AS IdArgumentario
                                    FROM
	                                    CAMPANYA
                                    WHERE
                                        IdCampanya = {0}", idCampanya);

                    // Dapper maps the aliased columns Tipo and IdArgumentario onto the properties;
                    // the internal IdArgumentario setter and the internal parameterless
                    // constructor are what it uses here. When no row matches, FirstOrDefault gives
                    // null and Load(Campanya) falls back to the default campaign.
                    Load(conn.Query<Campanya>(sSql).FirstOrDefault());
                }
            }
            catch (System.Exception ex)
            {
                Traces.Error(ex);
                throw;
            }
        }

        internal void Load(
            long idCampanya,
            string nombre,
            string descripcion,
            int tipo,
            long idArgumentario
            )
        {
            IdCampanya = idCampanya;
            Nombre = nombre;
            Descripcion = descripcion;
            Tipo = tipo;
            // Assigned through the property so any cached Argumentario from a previous id is
            // discarded; the schedule is reloaded for the new id on the next IsCampaignOn.
            IdArgumentario = idArgumentario;
            _bScheduleConditionsLoaded = false;
        }

        /// <summary>
        /// Resets to the sentinel values -1 and "?" and also drops the schedule state, so the next
        /// IsCampaignOn reloads it for the new id.
        /// </summary>
        internal void LoadDefaultCampanya()
        {
            Load(
                -1,
                "?",
                "?",
                -1,
                -1
                );

            _lstScheduleConditions = new List<ScheduleCondition>();
            _bScheduleConditionsLoaded = false;
            _idSchedule = 0;
        }

        public void GetDato(string sNombreDato, out string sValor)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    conn.Open();
                    // IdCampanya is formatted into the text as a number, while the setting name
                    // goes through the ODBC positional placeholder.
                    string sSql = string.Format(@"SELECT 
	                                    sValorDato
                                    FROM
	                                    tbDatosCampanya
                                    WHERE
                                        IdCampanya = {0}
                                        AND sNombreDato = ?", IdCampanya);

                    using (OdbcCommand cmd = new OdbcCommand(sSql, conn))
                    {
                        // ODBC binds by position, so the parameter name is not matched against the
                        // query; a null name is sent as an empty string.
                        cmd.Parameters.AddWithValue("@sNombreDato", sNombreDato ?? string.Empty);
                        object result = cmd.ExecuteScalar();
                        // A missing row and a NULL value both come back as null.
                        sValor = result == null || result is System.DBNull ? null : result.ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The out parameter must be assigned before leaving, even when the exception is
                // rethrown.
                sValor = null;
                Traces.Error(ex);
                throw;
            }
        }

        ///<summary>Returns a string that represents the current object.</summary>
        ///<returns>A string that represents the current object.</returns>
        ///<filterpriority>2</filterpriority>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ToString()
        {
            return base.ToString();
        }
        ///<summary>Determines whether the specified object instances are considered equal.</summary>
        ///<returns>true if <paramref name="objA"/> is the same instance as <paramref name="objB"/> or if both are null references or if objA.Equals(objB) returns true; otherwise, false.</returns>
        ///<param name="objA">The first object to compare. </param><param name="objB">The second object to compare. </param><filterpriority>2</filterpriority>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }
        ///<summary>Determines whether the specified object is equal to the current object.</summary>
        ///<returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        ///<param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        ///<summary>Determines whether the specified Object instances are the same instance.</summary>
        ///<returns>true if <paramref name="objA"/> is the same instance as <paramref name="objB"/> or if both are null references; otherwise, false.</returns>
        ///<param name="objA">The first object to compare. </param><param name="objB">The second object to compare. </param><filterpriority>2</filterpriority>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB)
        {
            return objA == objB;
        }
        ///<summary>Serves as a hash function for a particular type. </summary>
        ///<returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
        ///<filterpriority>2</filterpriority>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetHashCode()
        {
            return base.GetHashCode();
        }

        ///<summary>Gets the <see cref="T:System.Type"/> of the current instance.</summary>
        ///<returns>The exact runtime type of the current instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new System.Type GetType()
        {
            return base.GetType();
        }
    }
}
