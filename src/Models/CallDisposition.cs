/*
 * Holds one call disposition of a campaign and answers whether its identifier passes a filter. A
 * dynamic record, such as a query row, goes to the constructor. Load reads nine named members from
 * it and passes them to the typed overload, which converts the numeric columns from decimal and
 * maps DBNull to null. The In overloads treat a missing filter as matching everything and
 * otherwise test CallDispositionId for membership.
 */
using Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods;
using Zaltevan.Evolution.EvolutionLibrary.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    public class CallDisposition
    {
        #region Properties

        public long CampaignId { get; internal set; }
        public long CallDispositionId { get; internal set; }
        public string Description { get; internal set; }
        public int CallDispositionClass { get; internal set; }
        public int Contacted { get; internal set; }
        public int AgentCallBack { get; internal set; }
        public long Minutes { get; internal set; }
        public long? MaxContacts { get; internal set; }
        public int LocatorsManagement { get; internal set; }
        #endregion Properties

        #region Constructors
        internal CallDisposition(dynamic callDisposition)
        {
            Load(callDisposition);
        }

        internal void Load(dynamic callDisposition)
        {
            // A null record leaves every property at its default: zero for the numbers and null
            // for Description and MaxContacts.
            if (callDisposition != null)
            {
                // This call binds at run time to the decimal overload, so each numeric member must
                // convert implicitly to decimal and must not be null.
                Load(
                        callDisposition.CampaignId,
                        callDisposition.CallDispositionId,
                        callDisposition.Description,
                        callDisposition.CallDispositionClass,
                        callDisposition.Contacted,
                        callDisposition.AgentCallBack,
                        callDisposition.Minutes,
                        callDisposition.MaxContacts,
                        callDisposition.LocatorsManagement
                    );
            }
        }

        internal void Load(decimal campaignId,
                            decimal callDispositionId,
                            object description,
                            decimal callDispositionClass,
                            decimal contacted,
                            decimal agentCallBack,
                            decimal minutes,
                            object maxContacts,
                            decimal locatorsManagement)
        {
            // Decimal-to-integral casts drop any fraction toward zero, so 12.9 becomes 12, and
            // they throw OverflowException when the value is out of range.
            this.CampaignId = (long)campaignId;
            this.CallDispositionId = (long)callDispositionId;
            this.Description = description != DBNull.Value ? (string)description : null;
            this.CallDispositionClass = (int)callDispositionClass;
            this.Contacted = (int)contacted;
            this.AgentCallBack = (int)agentCallBack;
            this.Minutes = (long)minutes;
            // Only a boxed decimal unboxes here; a boxed int or long throws InvalidCastException.
            // A decimal 50 gives 50, and DBNull gives null.
            this.MaxContacts = maxContacts != DBNull.Value ? (long?)(decimal)maxContacts : null;
            this.LocatorsManagement = (int)locatorsManagement;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Checks if the tipified called is in a filter or not
        /// </summary>
        /// <param name="filter">The filter to check in</param>
        /// <returns>True if the tipified call is in the filter</returns>
        public bool In(string filter)
        {
            // A null, empty or blank filter means no restriction, so every disposition matches.
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            return In(filter.ToListOfInt64());
        }

        /// <summary>
        /// Checks if the tipified called is in a list
        /// </summary>
        /// <param name="lstCallDispositionId">The list to check in</param>
        /// <returns>True if the tipified call is in the list</returns>
        public bool In(List<long> lstCallDispositionId )
        {
            // A null list also matches everything, but an empty list matches nothing; with
            // CallDispositionId 5, {3, 5} gives true and {} gives false.
            if (lstCallDispositionId == null) return true;
            return lstCallDispositionId.Contains(this.CallDispositionId);
        }

        #endregion Methods

        #region Useless Methods
        /// <summary>
        /// These members only forward to the object implementations and hide themselves from
        /// IntelliSense; new shadows rather than overrides, so the result is the same through any
        /// static type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            return base.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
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
        #endregion Useless Methods
    }
}
