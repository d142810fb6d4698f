/*
 * Holds one call transaction with its numbers, contact type, transfer flag, first contact and
 * key-value store. The constructor fills placeholder values, -1 ids and empty strings. Load later
 * replaces every property from the values passed in and builds a new Contact and a new
 * KeyValueCollection for the given id.
 */
using System;
using System.ComponentModel;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>Represents a script transaction.</summary>
    public class Transaction
    {
        /// <summary>Transaction ID</summary>
        public long TransactionId { get; set; }

        /// <summary>Originating phone for the call.</summary>
        public string From { get; set; }

        /// <summary>Contact type of the transaction.</summary>
        public int ContactType { get; set; }

        /// <summary>Is the contact a transfer?</summary>
        public bool IsTransfer { get; set; }

        /// <summary>Dialed phone number. (Could be an new locator, for full record access)</summary>
        public string CurrentLocator { get; set; }

        /// <summary>First contact associated to the transaction in the current campaign.</summary>
        public Contact OriginatingContact { get; private set; }

        /// <summary>Destination number of the call.</summary>
        public string To { get; set; }

        /// <summary>Transaction key-value store.</summary>
        public KeyValueCollection KeyValueCollection { get; private set; }

        internal Transaction()
        {
            // -1 is the placeholder id until Load runs, and the key-value store below is created
            // for that id.
            TransactionId = -1;
            From = "";
            ContactType = -1;
            IsTransfer = false;
            CurrentLocator = "";
            OriginatingContact = new Contact();
            To = "";
            KeyValueCollection = new KeyValueCollection(TransactionId);
        }

        internal void Load(long transactionID
            , string ani
            , int contactType
            , bool transfer
            , string currentLocator
            , long agentId
            , long contactId
            , string dnis)
        {
            // The id is assigned first because the Contact and KeyValueCollection built below read
            // TransactionId; moving this line later would key them to the old id.
            TransactionId = transactionID;
            From = ani;
            ContactType = contactType;
            IsTransfer = transfer;
            CurrentLocator = currentLocator;
            // A positive contactId builds the contact from that id. Zero or a negative value
            // builds it from the transaction id and agentId instead, so contactId 0 with
            // transaction 500 and agent 12 gives new Contact(500, 12).
            OriginatingContact = contactId > 0 ? new Contact(contactId) : new Contact(TransactionId, agentId);
            To = dnis;
            // Replaces the previous store with a new one keyed by the new id; the earlier
            // collection object is dropped, not reused.
            KeyValueCollection = new KeyValueCollection(TransactionId);
        }

        /// <summary>
        /// Hides the inherited member from IntelliSense while keeping object behavior.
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
