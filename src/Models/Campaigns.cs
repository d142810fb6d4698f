/*
 * Campaign records and their call dispositions are read from the Evolution database over ODBC,
 * with Dapper running each query and mapping its rows. A Campaign fills its fields from one
 * CAMPANYA row, or from sentinel defaults when no row matches. Its Script, CallDispositions and
 * schedule conditions are each loaded on first use and kept in fields. The schedule conditions
 * decide whether the campaign calendar counts as active at a given date and time. CallDispositions
 * is a list that can be filtered by disposition ids and that designer data sources can bind to
 * through its static selectors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Dapper;
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	public class Campaign
	{
        #region private attributes

		/// <summary>
		/// Setting this through ScriptId also drops the cached Script, so the next read of Script
		/// builds one for the new id.
		/// </summary>
		private long	_scriptId;
		private Script _script;

		private CallDispositions _callDispositions;

		private List<ScheduleCondition> _lstScheduleConditions = new List<ScheduleCondition>();
		/// <summary>
		/// True only after a load of the calendar completes without an exception, and reset by
		/// every Load overload, so a status check after a reload queries the database again.
		/// </summary>
		private bool _bScheduleConditionsLoaded;

		/// <summary>
		/// Zero means the campaign has no schedule, and the status check then reports the calendar
		/// as always active.
		/// </summary>
		private long _idSchedule;

		#endregion private attributes

		public long CampaignId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int Type { get; set; }
		internal long ScriptId
		{
			get { return _scriptId; }
			set
			{
				_scriptId = value;
				_script = null;
			}
		}

        public Script Script
        {
            get
            {
                // Ids of zero or below, such as the -1 default, give null rather than a Script.
                if (ScriptId > 0)
                    return _script ?? (_script = new Script(ScriptId));

                return null;
            }

            private set { _script = value; }
        }

        public CallDispositions CallDispositions
        {
            // Built on first read for the CampaignId current at that moment and then reused.
            get { return _callDispositions ?? (_callDispositions = new CallDispositions(CampaignId)); }

            private set { _callDispositions = value; }
        }

		public void LoadCampaignCalendar()
		{
			// The list and flag are reset before querying, so a failed load leaves no conditions
			// and a later status check retries.
			_lstScheduleConditions.Clear();
			_bScheduleConditionsLoaded = false;
			try
			{
				using (var cnn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
				{
					cnn.Open();

					string strQuery = string.Format(@"SELECT idSchedule
                                      from campanya 
                                      WHERE IDCAMPANYA={0}", CampaignId);
					// The column comes back as a nullable decimal, and a missing row or null value
					// becomes 0. SingleOrDefault throws if the id matches more than one row.
					_idSchedule = (long)(cnn.Query<decimal?>(strQuery).SingleOrDefault() ?? 0);


					if (_idSchedule > 0)
					{
						strQuery = string.Format(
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

						var resultado = cnn.Query(strQuery);

						foreach (var r in resultado)
						{
							_lstScheduleConditions.Add(new ScheduleCondition(r));
						}

					}
				}
			}
			catch (Exception e)
			{
				Traces.Error(e);
				throw;
			}
			// Only reached when nothing above threw, because the catch rethrows.
			_bScheduleConditionsLoaded = true;
		}

		/// <summary>
		/// An EXCLUDE condition for which IsActive returns false ends the check with false.
		/// Otherwise the result is true only if some INCLUDE condition is active, so a schedule
		/// with no conditions yields false. For example, [INCLUDE active, EXCLUDE not active]
		/// returns false at the second entry.
		/// </summary>
		public bool GetCampaignCalendarStatus(DateTime date, DateTime? time)
		{
			if (!_bScheduleConditionsLoaded)
				LoadCampaignCalendar();

			if (_idSchedule == 0)
				return true;

			bool bIncludeActive = false;

			foreach (var c in _lstScheduleConditions)
			{
				if (c.Type == ((int)eScheduleConditionType.EXCLUDE)
					 && !(c.IsActive(date, time)))
				{
					return false;
				}

				if ((c.Type == ((int)eScheduleConditionType.INCLUDE))
					 && !bIncludeActive)
				{
					// After one INCLUDE is found active, later INCLUDE conditions are not
					// evaluated, but every EXCLUDE condition is still checked.
					bIncludeActive = c.IsActive(date, time);
				}
			}
			return bIncludeActive;
		}

		/// <summary>
		/// Starts from the sentinel values of LoadDefaultCampaign.
		/// </summary>
		internal Campaign()
		{
			LoadDefaultCampaign();
		}

		internal Campaign(long campaignId)
		{	
			Load(campaignId);
		}

		internal Campaign(Campaign campaign)
		{			
            Load(campaign);
		}

		internal Campaign(long campaignId, string name, string description, int type, long scriptId)
		{
			Load(campaignId, name, description, type, scriptId);
		}

        internal void Load(Campaign campaign)
        {
            // A null campaign, such as a lookup that found no row, falls back to the defaults.
            if (campaign == null)
            {
                LoadDefaultCampaign();
            }
            else
            {
                Load(campaign.CampaignId, campaign.Name, campaign.Description, campaign.Type, campaign.ScriptId);
            }
        }

        internal void Load(long campaignId)
        {
            try
            {
                using (var cnn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
                {
                    cnn.Open();

                    const string q =
                        @"SELECT 
	                                    IdCampanya as CampaignId,
	                                    Nombre as Name,
	                                    Descripcion as Description,
	                                    TIPOCAMPANYA AS Type,
	                                    IDSCRIPT AS ScriptId
                                    FROM
	                                    CAMPANYA
                                    WHERE
                                        IdCampanya = {0}";

                    var strQuery = string.Format(q, campaignId);

                    // Column aliases match the property names so Dapper can fill a temporary
                    // Campaign. Its values are then copied into this instance, and no match resets
                    // it to the defaults.
                    Load(cnn.Query<Campaign>(strQuery).FirstOrDefault());
                }
            }
            catch (Exception e)
            {
                Traces.Error(e);
                throw;
            }
        }
        internal void Load(long campaignId, string name, string description, int type, long scriptId)
        {
            CampaignId = campaignId;
            Name = name;
            Description = description;
            Type = type;
            // Goes through the property setter so any cached Script for the previous id is
            // discarded.
            ScriptId = scriptId;
            // The calendar is reloaded for the new id on the next status check.
            _bScheduleConditionsLoaded = false;
        }

        internal void LoadDefaultCampaign()
        {
            // Sentinel values of -1 keep Script null. Clearing the flag means the next status
            // check queries the schedule for campaign -1.
            Load(-1, "?", "?", -1, -1);
            _lstScheduleConditions = new List<ScheduleCondition>();
            _bScheduleConditionsLoaded = false;
            _idSchedule = 0;
        }

		public void GetData(string sDataName, out string sValue)
		{
			try
			{
				using (var cnn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
				{
					cnn.Open();

					const string q =
						@"SELECT 
	                                    sValorDato
                                    FROM
	                                    tbDatosCampanya
                                    WHERE
                                        IdCampanya = {0}
                                        AND sNombreDato = '{1}'";

					// Single quotes are doubled because the name is placed inside a quoted SQL
					// literal. A null name formats as an empty string.
					var safeDataName = sDataName == null ? null : sDataName.Replace("'", "''");

					var strQuery = string.Format(q, CampaignId, safeDataName);

					// Null when no row matches; the first row wins if several do.
					sValue = cnn.Query<string>(strQuery).FirstOrDefault();
				}
			}
			catch (Exception e)
			{
				// The out value is cleared before the exception is rethrown.
				sValue = null;
				Traces.Error(e);
				throw;
			}
		}

		/// <summary>
		/// The following members hide the object methods from editor completion and pass straight
		/// through to the object implementations.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new string ToString()
		{
			return base.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool Equals(object objA, object objB)
		{
			return object.Equals(objA, objB);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool ReferenceEquals(object objA, object objB)
		{
			// Both operands are typed object, so == compares references here.
			return objA == objB;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new int GetHashCode()
		{
			return base.GetHashCode();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Type GetType()
		{
			return base.GetType();
		}
	}

	/// <summary>
	/// DataObject marks the class for data-source designers, and the static methods below are its
	/// select methods.
	/// </summary>
	[DataObject]
	public class CallDispositions : List<CallDisposition>
	{
		public CallDispositions()
		{}

		internal CallDispositions(long campaignId)
		{
			Load(campaignId);
		}

		internal CallDispositions(CallDispositions callDispositionsList)
		{
			Load(callDispositionsList);
		}

		internal CallDispositions(List<CallDisposition> callDispositionsList)
		{
			Load(callDispositionsList);
		}

		internal void Load(long campaignId)
		{
			// Cleared first, so a failed query leaves only the rows added before the failure.
			Clear();
			try
			{
				using (var cnn = new System.Data.Odbc.OdbcConnection(Configuration.EvolutionDbConnectionString))
				{
					cnn.Open();

					const string q =
						@"SELECT 
	                                    IdCampanya as CampaignId,
	                                    IdFinal as CallDispositionId,
	                                    Descripcion as Description,
	                                    ClaseFinal as CallDispositionClass,
	                                    Contactado as Contacted,
	                                    PlanAgente AS AgentCallBack,
	                                    Minutos as Minutes,	                                    
                                        nMaxContactos AS MaxContacts,
	                                    nGestionLocalizadores AS LocatorsManagement
                                    FROM
	                                    FINALES
                                    WHERE
                                        IdCampanya = {0}";

					var strQuery = string.Format(q, campaignId);

					var resultado = cnn.Query(strQuery);

					foreach (var r in resultado)
					{
						Add(new CallDisposition(r));
					}
				}
			}
			catch (Exception e)
			{
				Traces.Error(e);
				throw;
			}
		}

		internal void Load(CallDispositions callDispositionsList)
		{
			Clear();
			AddRange(callDispositionsList);
		}

		internal void Load(List<CallDisposition> callDispositionsList)
		{
			Clear();
			AddRange(callDispositionsList);
		}

		public CallDispositions In(string filter = null)
		{
			// A blank filter returns a copy of the whole list. Any other text is converted to ids
			// with ToListOfInt64 and filtered by them.
			return string.IsNullOrWhiteSpace(filter) ? new CallDispositions(this) : In(filter.ToListOfInt64());
		}

		public CallDispositions In(List<Int64> lstCallDispositionId)
		{
			// Both branches return a new list, so changing the result does not change the cached
			// list of the campaign.
			return lstCallDispositionId == null
				? new CallDispositions(this)
				: new CallDispositions(this.Where(f => f.In(lstCallDispositionId)).ToList());
		}

		[DataObjectMethod(DataObjectMethodType.Select, true)]
		public static CallDispositions GetCallDispositionsCurrentCampaign()
		{
			// Reads the lazily loaded dispositions of EvoAPI.Campaign. A call with no arguments
			// binds here rather than to the overload with an optional filter.
			return EvoAPI.Campaign.CallDispositions;
		}

		[DataObjectMethod(DataObjectMethodType.Select, false)]
		public static CallDispositions GetCallDispositionsCurrentCampaign(string filter = null)
		{
			return EvoAPI.Campaign.CallDispositions.In(filter);
		}
	}
}
