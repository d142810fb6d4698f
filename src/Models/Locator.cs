/*
 * Holds one customer phone entry and fills it from another Locator, a dynamic object, a DataRow or
 * explicit values. Each constructor calls the matching Load overload, and those overloads all end
 * in one of the two ten-argument Loads that assign every property. A null source leaves the entry
 * as it was. The hidden object members at the end only call through to the object ones.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>Represents a customer phone entry.</summary>
    public class Locator
    {
        /// <summary>Gets the locator identifier.</summary>
        public long LocatorId { get; internal set; }

        /// <summary>Gets the customer identifier associated with this locator entry.</summary>
        public long CustomerId { get; internal set; }

        /// <summary>Gets the position of this locator entry into the customer pool.</summary>
        public long Position { get; internal set; }

        /// <summary>Gets or sets the locator state identifier.</summary>
        public int StateId { get; set; }

        /// <summary>Gets or sets the locator type identifier.</summary>
        public int TypeId { get; set; }

        /// <summary>
        /// Starts as an empty string, so an entry whose Load got a null source still returns ""
        /// here; the decimal Load can set it to null.
        /// </summary>
        private string _locatorValue = string.Empty;

        /// <summary>Gets or sets the number value.</summary>
        public string LocatorValue { get { return _locatorValue; } set { _locatorValue = value; } }

        /// <summary>Gets or sets the remarks.</summary>
        public string Remarks { get; set; }

        /// <summary>Gets the call disposition identifier.</summary>
        public long? CallDispositionId { get; internal set; }

        /// <summary>Gets number of calls done since last disposition.</summary>
        public int CallDispositionsConsecutive { get; internal set; }

        private bool _isMain;

        /// <summary>Gets or sets a value indicating whether this is the main locator.</summary>
        public bool IsMain { get { return _isMain; } set { _isMain = value; } }

        internal Locator(Locator locator)
        {
            Load(locator);
        }

        /// <summary>
        /// Because the argument is dynamic, Load is chosen at run time from the object's actual
        /// type: a DataRow or Locator reaches its own overload, and anything else goes to
        /// Load(dynamic).
        /// </summary>
        internal Locator(dynamic locator)
        {
            Load(locator);
        }

        internal Locator(DataRow locator)
        {
            Load(locator);
        }

        internal Locator(long locatorId
            , long customerId
            , long position
            , int stateId
            , int typeId
            , string locator
            , string remarks = null
            , long? callDispositionId = null
            , int callDispositionsConsecutive = 0
            , bool isMain = false)
        {
            Load(locatorId
                , customerId
                , position
                , stateId
                , typeId
                , locator
                , remarks
                , callDispositionId
                , callDispositionsConsecutive
                , isMain);
        }

        internal void Load(DataRow locator)
        {
            // Position comes from nOrden, CallDispositionsConsecutive from nConsecutivos and
            // IsMain from bPrincipal. Convert throws on DBNull for the numeric columns, so only
            // Remarks and CallDispositionId may be empty. CallDispositionId is parsed from text:
            // DBNull gives "", TryParse fails and the id is null, while 42 gives "42" and then 42.
            // Only a bPrincipal of 1 marks the main entry.
            if (locator != null)
                Load(Convert.ToInt64(locator["LocatorId"]),
                    Convert.ToInt64(locator["CustomerId"]),
                    Convert.ToInt64(locator["nOrden"]),
                    Convert.ToInt32(locator["StateId"]),
                    Convert.ToInt32(locator["TypeId"]),
                    Convert.ToString(locator["LocatorValue"]),
                    locator["Remarks"] != DBNull.Value ? Convert.ToString(locator["Remarks"]) : null,
                    long.TryParse(Convert.ToString(locator["CallDispositionId"]), out long callDispositionId) ? new long?(callDispositionId) : null,
                    Convert.ToInt32(locator["nConsecutivos"]),
                    Convert.ToInt32(locator["bPrincipal"]) == 1);
        }

        internal void Load(Locator locator)
        {
            // Copies each property value of the given entry through the typed Load.
            if (locator != null)
                Load(locator.LocatorId
                , locator.CustomerId
                , locator.Position
                , locator.StateId
                , locator.TypeId
                , locator.LocatorValue
                , locator.Remarks
                , locator.CallDispositionId
                , locator.CallDispositionsConsecutive
                , locator.IsMain);
        }

        internal void Load(dynamic locator)
        {
            // The runtime binder picks the ten-argument overload from the members' actual types:
            // integer members with a bool IsMain reach the typed Load, while decimal members with
            // a numeric IsMain reach the decimal Load. A missing member throws at run time.
            if (locator != null)
                Load(locator.LocatorId,
                    locator.CustomerId,
                    locator.Position,
                    locator.StateId,
                    locator.TypeId,
                    locator.LocatorValue,
                    locator.Remarks,
                    locator.CallDispositionId,
                    locator.CallDispositionsConsecutive,
                    locator.IsMain);
        }

        internal void Load(long locatorId
            , long customerId
            , long position
            , int stateId
            , int typeId
            , string locator
            , string remarks = null
            , long? callDispositionId = null
            , int callDispositionsConsecutive = 0
            , bool isMain = false)
        {
            LocatorId = locatorId;
            CustomerId = customerId;
            Position = position;
            StateId = stateId;
            TypeId = typeId;
            LocatorValue = locator;
            Remarks = remarks;
            CallDispositionId = callDispositionId;
            CallDispositionsConsecutive = callDispositionsConsecutive;
            _isMain = isMain;
        }

        /// <summary>
        /// Used when numeric columns arrive as decimal; DBNull or null marks the nullable text and
        /// disposition columns.
        /// </summary>
        internal void Load(decimal locatorId
            , decimal customerId
            , decimal position
            , decimal stateId
            , decimal typeId
            , object locator
            , object remarks
            , object callDispositionId
            , decimal callDispositionsConsecutive
            , decimal isMain)
        {
            // Decimal casts drop any fraction, so 7.9 gives 7, and a value outside the long or int
            // range throws OverflowException.
            LocatorId = (long)locatorId;
            CustomerId = (long)customerId;
            Position = (long)position;
            StateId = (int)stateId;
            TypeId = (int)typeId;
            // DBNull maps to null; any other value must already be a string or the cast throws.
            LocatorValue = locator != DBNull.Value ? (string)locator : null;
            Remarks = remarks != DBNull.Value ? (string)remarks : null;
            // Both DBNull and null give no disposition; otherwise the value must be a boxed
            // decimal, which cannot be unboxed straight to long, hence the double cast.
            CallDispositionId = callDispositionId != DBNull.Value && callDispositionId != null ? (long)(decimal)callDispositionId : null;
            CallDispositionsConsecutive = (int)callDispositionsConsecutive;
            // Only exactly 1 marks the main entry; 0, 2 or 0.5 all give false.
            _isMain = (isMain == decimal.One);
        }

        /// <summary>
        /// Hides the inherited member from IntelliSense and returns the same result as the object
        /// member.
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
    }
}
