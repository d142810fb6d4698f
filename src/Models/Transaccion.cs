namespace Zaltevan.Evolution.EvolutionLibrary.Models
{
    /// <summary>Transacción del argumentario (gemela en castellano de <see cref="Transaction"/>).</summary>
    public class Transaccion
    {
        public long IdTransaccion { get; set; }

        /// <summary>Teléfono de origen de la llamada.</summary>
        public string Ani { get; set; }

        /// <summary>Número marcado.</summary>
        public string Dnis { get; set; }

        public string LocalizadorActual { get; set; }

        /// <summary>Primer contacto de la transacción en la campaña actual.</summary>
        public Contacto ContactoInicial { get; private set; }

        /// <summary>
        /// -1 y cadenas vacías marcan una transacción aún no cargada.
        /// </summary>
        internal Transaccion()
        {
            IdTransaccion = -1;
            Ani = "";
            Dnis = "";
            LocalizadorActual = "";
            ContactoInicial = new Contacto();
        }

        internal void Load(long idTransaccion, string ani, int sentidoContacto, bool transferencia,
            string localizadorActual, long idAgente, long idContacto, string dnis)
        {
            IdTransaccion = idTransaccion;
            Ani = ani;
            LocalizadorActual = localizadorActual;
            ContactoInicial = idContacto > 0 ? new Contacto(idContacto) : new Contacto(idTransaccion, idAgente);
            Dnis = dnis;
        }
    }
}
