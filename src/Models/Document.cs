/*
 * Wraps a stored document that is fetched by id from the document database the first time its
 * metadata is read. Its binary content is fetched separately, on the first read of Content or
 * through Load(true). Two flags record what has been fetched, and ForceLoad clears both to refetch
 * everything. After any fetch, Subject and IdDocument are replaced by the stored values. Forward
 * queues the document to a campaign and turns the call's out values into a GenericResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Zaltevan.Evolution.EvolutionLibrary.Models;
using ZALTEVAN.Comun;
using ZALTEVAN.Comun.DataBase.EvolutionDbDoc;
using ZALTEVAN.Comun.Net;

namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
	public class Document
	{
		#region Private members

		private bool _documentLoaded;
		private ZALTEVAN.Comun.DataBase.EvolutionDbDoc.Document _document;
		private bool _contentLoaded;

		/// <summary>
		/// Fetches metadata only (content flag false) and leaves _contentLoaded unset, so Content
		/// still fetches the bytes later. On failure the loaded flag stays false, so the next
		/// access retries the fetch.
		/// </summary>
		private ZALTEVAN.Comun.DataBase.EvolutionDbDoc.Document _Document
		{
			get
			{
				if (!_documentLoaded)
				{
					try
					{
						_document = new ZALTEVAN.Comun.DataBase.EvolutionDbDoc.Document(IdDocument, false, Configuration.EvolutionDbDocConnectionString);
						_documentLoaded = true;
						Subject = _document.Subject;
						IdDocument = _document.IdDocument;
					}
					catch (Exception ex)
					{
						Traces.Error(ex);
						throw;
					}
				}
				return _document;
			}
			set
			{
				_document = value;
			}
		}

		#endregion

		#region Public Properties

		public long IdDocument { get; private set; }
		public DateTime CreatedOn { get { return _Document.CreatedOn; } }
		public DateTime? ModifiedOn { get { return _Document.ModifiedOn; } }
		public string MimeType { get { return _Document.MimeType; } }
		public string Subject { get; private set; }
		public byte[] Content
		{
			get
			{
				// The content is fetched at most once per load. Reading Content first also
				// triggers the metadata fetch through _Document.
				if (!_contentLoaded)
				{
					_Document.LoadContent();
					_contentLoaded = true;
				}
				return _Document.Content;
			}
		}
		public long ContentLen { get { return _Document.ContentLen; } }
		public Dictionary<string, string> Properties { get { return _Document.Properties; } }

		#endregion
		
		/// <summary>
		/// Returns an empty string rather than null when the property is absent. Reading Properties
		/// forces the metadata fetch.
		/// </summary>
		public string GetProperty(string sPropertyName)
		{
			string sPropertyValue;
			if (!Properties.TryGetValue(sPropertyName, out sPropertyValue))
			{
				return "";
			}
			return sPropertyValue;
		}

		/// <summary>
		/// Parameterless constructor.
		/// </summary>
		internal Document()
		{
			// -1 and "Unknow" remain only until a fetch replaces them.
			IdDocument = -1;
			Subject = "Unknow";
		}

		/// <summary>
		/// Class initialization
		/// </summary>
		/// <param name="idDocument">If given loads specified document id/</param>
		/// <param name="subject">a title for this document. For log and reports.</param>
		internal Document(long idDocument, string subject = "Unknow")
		{
			IdDocument = idDocument;
			Subject = subject;
		}


		/// <summary>
		/// Load the document and create the object.
		/// </summary>
		public void Load(bool loadContent)
		{
			try
			{
				if (!_documentLoaded)
				{
					_document = new ZALTEVAN.Comun.DataBase.EvolutionDbDoc.Document(IdDocument, loadContent, Configuration.EvolutionDbDocConnectionString);
					_documentLoaded = true;
					_contentLoaded = loadContent;
					Subject = _document.Subject;
					IdDocument = _document.IdDocument;
				}
				if (_documentLoaded && !_contentLoaded & loadContent)
				{
					_Document.LoadContent();
					_contentLoaded = loadContent;
				}
			}
			catch (Exception ex)
			{
				Traces.Error(ex);
				throw;
			}
		}

		/// <summary>
		/// Force document reload from document server on next call.
		/// </summary>
		public void ForceLoad()
		{
			// Clearing both flags makes Load rebuild the record from scratch, content included.
			_documentLoaded = false;
			_contentLoaded = false;
			Load(true);
		}

		/// <summary>
		/// Forward this document to a user in specific campaign or 
		/// to all users in campaign if no user is given.
		/// </summary>
		public GenericResponse Forward(out long idTransaccion, long idTransaccionActual, long idCampanya, string sFrom = "", string sTo = "", int nChannel = (int)ChannelType.Unknown, long idAgente = 0,
			long idSujeto = 0, Dictionary<long, long> dicSkillSet = null, long nHandicap = 0, int nPrioridad = 0, Dictionary<string, string> dicDataRecords = null)
		{
			// -1 means no transaction. It stays -1 when the call fails or throws before assigning
			// it.
			idTransaccion = -1;

			/* Missatge informatiu per a l'usuari final */
			string strCodigoCausa;
			string strCausa;


			GenericResponse response = new GenericResponse();
			response.eCodigoCausa = 0;
			response.sTextoCausa = ""; // Inicialitza variable


			try
			{
				Traces.Trace(string.Format("Requesting ForwardDocument [ idDocument:{0}, idCampanya:{1}, idAgente: {2}, SkillSet: {3}, nHandicap: {4}, nPrioridad: {5}, dicDataRecords: {6}, idSujeto: {7}, sFrom: {8}, sTo: {9}, nChannel: {10}, sSubject: {11}]",
					IdDocument, idCampanya, idAgente, DumpSkillSet(dicSkillSet), nHandicap, nPrioridad, DumpDataRecords(dicDataRecords), idSujeto, sFrom, sTo, nChannel, Subject ));

				// Success needs both a return value other than -1 and a transaction id other than
				// -1. Otherwise the cause strings returned by the call are logged.
				if (EvolutionLibrary.Gestion.EvoCommMisc.ForwardDocument(idTransaccionActual, idCampanya, idAgente /* 0 */, dicSkillSet /* null */, nHandicap /* 0 */, nPrioridad /* 0 */,
					dicDataRecords /* null */, idSujeto, sFrom, sTo, IdDocument, nChannel, Subject, out idTransaccion, out strCodigoCausa, out strCausa) != -1 && idTransaccion != -1)
				{
					Traces.Trace(string.Format("Document [ ID:{0} ] forwarded to document server. IdTransaccion:{1}", IdDocument, idTransaccion));
				}
				else
				{
					Traces.Error(string.Format("ForwardDocument Error [ idDocument:{0}, idCampanya:{1}, sCodigoCausa:{2}, sCausa:{3} ]. Can not queue in Evoserver.",
						IdDocument, idCampanya, strCodigoCausa, strCausa));
				}
			}
			catch (Exception o)
			{
				// Exceptions are not propagated; they become cause code 1000 and are reported
				// through the response.
				strCodigoCausa = "1000";
				strCausa = "Internal error: " + o.Message;
				Traces.Error(o.Message);
			}

			// Failure is decided by the transaction id alone, even when the cause code is empty.
			if(idTransaccion == -1)
			{
				response.result = false;
				// A cause code that is empty or not numeric gives 0.
				Int32.TryParse(strCodigoCausa, out int eCodigoCausa);
				response.eCodigoCausa = eCodigoCausa;
				response.sTextoCausa = strCausa;
			}
			else
			{
				response.result = true;
			}

			// For example, a forwarded call returning transaction 57 gives result true, code 0 and
			// an empty text. A throw gives result false, code 1000 and "Internal error: " plus the
			// message.
			return response;
		}

		/// <summary>
		/// Entries are appended with no separator, so a dictionary {a:1, b:2} logs as "a: 1b: 2". A
		/// null dictionary logs as an empty string.
		/// </summary>
		private string DumpDataRecords(Dictionary<string, string> dicDataRecords)
		{
			StringBuilder t = new StringBuilder();
			if (dicDataRecords == null)
			{
				return t.ToString();
			}
			foreach (var item in dicDataRecords)
			{
				t.Append(item.Key.ToString() + ": " + item.Value);
			}
			return t.ToString();
		}

		private string DumpSkillSet(Dictionary<long, long> dicSkillSet)
		{
			StringBuilder t = new StringBuilder();
			if (dicSkillSet == null)
			{
				return t.ToString();
			}
			foreach (var item in dicSkillSet)
			{
				t.Append("IdSkill: " + item.Key.ToString() + " Value: " + item.Value.ToString());
			}
			return t.ToString();
		}
	}
}
