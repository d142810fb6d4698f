using System;
using System.Linq;
using System.Net.Mail;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class AttachmentCollectionExtensionMethods
    {
        /// <summary>
        /// Añade al final de la lista el objeto <paramref name="attachmentName"/>.
        /// </summary>
        /// <param name="attachmentCollection"></param>
        /// <param name="resourceName">Ruta completa de origen del recurso que se desea incrustar, tal cual como se ve en el explorador.
        /// Por ejemplo, c:\temp\logo.jpg</param>
        /// <param name="attachmentName">Nombre que se le desea dar al adjunto dentro del correo. Por ejemplo, logo.jpg</param>
        public static void Add(this AttachmentCollection attachmentCollection, string resourceName, string attachmentName = null)
        {
            //No se le ha pasado un recurso.
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                return;
            }
            string name;



            if (string.IsNullOrWhiteSpace(attachmentName))
            {
                //Se coge el nombre del recurso tal cual está en el sistema de archivos.
                int indexSeparator = resourceName.LastIndexOfAny(new char[] { '/', '\\' });
                // Keeps the text after the last '/' or '\'. If the separator is at index 0 or is
                // the last character, the whole path is used, so "c:\temp\logo.jpg" becomes
                // "logo.jpg" but "dir/" stays "dir/".
                name = indexSeparator > 0 && resourceName.Length > indexSeparator + 1 ? resourceName.Substring(indexSeparator + 1) : resourceName;
            }
            else
            {
                name = attachmentName;
            }

            // The content comes from ResourcesXX and not from the file system; the name worked out
            // above only labels the attachment.
            byte[] attachmentContent = ResourcesXX.GetResource(resourceName, "");

            //No se ha encontrado el recurso tratado.
            if (attachmentContent == null || attachmentContent.Length == 0)
            {
                return;
            }

            // The MemoryStream belongs to the Attachment and is freed when the Attachment or its
            // message is disposed.
            attachmentCollection.Add(new Attachment(new System.IO.MemoryStream(attachmentContent), name));
        }

        /// <summary>
        /// Determina si la colección contiene un attachment con un nombre determinado.
        /// </summary>
        /// <param name="attachmentCollection"></param>
        /// <param name="attachmentName"></param>
        /// <returns>true si la colección contiene un attachment con ese nombre, false en caso contrario.</returns>
        public static bool Contains(this AttachmentCollection attachmentCollection, string attachmentName)
        {
            // Ordinal, so "Logo.jpg" and "logo.jpg" count as different names.
            return attachmentCollection.Contains(attachmentName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Determina si la colección contiene un attachment con un nombre determinado usando un comparador de strings determinado.
        /// </summary>
        /// <param name="attachmentCollection"></param>
        /// <param name="attachmentName"></param>
        /// <param name="stringComparison">Forma de comparar los strings (p. ej. StringComparison.OrdinalIgnoreCase).</param>
        /// <returns>true si la colección contiene un attachment con ese nombre, false en caso contrario.</returns>
        public static bool Contains(this AttachmentCollection attachmentCollection, string attachmentName, StringComparison stringComparison)
        {
            // An attachment with a null Name throws here.
            return attachmentCollection.Any(attachment => attachment.Name.Equals(attachmentName, stringComparison));
        }
    }
}
