using System;
using System.Collections.Generic;
using System.Text;

namespace Zaltevan.Evolution.EvolutionLibrary.ExtensionMethods
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// Expects "yyyyMMdd HH:mm", for example "20240305 14:07" gives 5 March 2024 14:07:00.
        /// Seconds are dropped, and any malformed or null input gives null.
        /// </summary>
        public static DateTime? ToDateTimeRellamada(this string fecha)
        {
            try
            {
                var date = fecha.Split(' ');
                var time = date[1].Split(':');
                return new DateTime(Convert.ToInt32(date[0].Substring(0, 4)),
                    Convert.ToInt32(date[0].Substring(4, 2)),
                    Convert.ToInt32(date[0].Substring(6, 2)),
                    Convert.ToInt32(time[0]),
                    Convert.ToInt32(time[1]),
                    0);
            }
            catch { return null; }
        }

        /// <summary>
        /// Grammar: "n", "min:inc:max" or "min-max", joined by commas. For example "1-3,7,10:5:20"
        /// gives 1,2,3,7,10,15,20.
        /// </summary>
        public static List<Int64> ToListOfInt64(this string expression)
        {
            List<Int64> list = new List<Int64>();

            //Sustituir "-" por ":" para procesar de igual forma que el resto
            expression = expression.Replace("-", ":1:");

            Int64 aux = 0;
            if (expression.IndexOf(',') != -1)
            {//los valores están separados por comas. Son varias expresiones
                //procesar cada una con una llamada recursiva
                foreach (string expressionSplit in expression.Split(','))
                {
                    list.AddRange(expressionSplit.ToListOfInt64());
                }
            }
            else if (expression.IndexOf(':') != -1)
            {//Son 3 numeros separados por dos puntos. p.e. 2:1:12
                string[] strValores = expression.Split(':');
                // Anything other than exactly three parts is silently dropped.
                if (strValores.Length == 3)
                {
                    Int64 valorMin = Int64.TryParse(strValores[0], out aux) ? aux : 0;
                    Int64 valorInc = Int64.TryParse(strValores[1], out aux) ? aux : 1;
                    Int64 valorMax = Int64.TryParse(strValores[2], out aux) ? aux : 0;
                    // An increment of 0 or less gives no values, and the loop stops before the
                    // next value would pass Int64.MaxValue.
                    for (Int64 i = valorMin; valorInc > 0 && i <= valorMax; i = i + valorInc)
                    {
                        list.Add(i);
                        if (i > Int64.MaxValue - valorInc) break;
                    }
                }
            }
            else if (Int64.TryParse(expression, out aux))
            {//Solo es un numero
                list.Add(aux);
            }
            return list;
        }

        /// <summary>
        /// Retorna un substring máximo o el valor original si no puede acotar
        /// </summary>
        /// <param name="str">cadena calcular substring</param>
        /// <param name="lenght">lenght máximo del substring requerido</param>
        public static String Substring(String str, Int32 lenght)
        {
            if (!String.IsNullOrEmpty(str) && str.Length > lenght)
            {
                return str.Substring(0, lenght);
            }
            return str;
        }
        /// <summary>
        /// Splits the Windows-1252 bytes into three chunks of floor(len/3)+1 bytes, takes each
        /// chunk's byte sum mod 256, and packs the sums as c0 + c1*256 + c2*65536. Null returns
        /// null and empty returns "0".
        /// </summary>
        public static string EvoHash(this string st)
        {
            if (st == null)
            {
                return st;
            }

            if (st.Length == 0)
            {
                return "0";
            }

            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(st);
            int chunk = 0;
            int chunkSum = 0;
            int[] chunkSums = new int[3];
            // With len 7, chunks are 3 bytes each: [0..2], [3..5], [6]. Because the chunk size is
            // +1, there are never more than three chunks.
            int chunkSize = (int)Math.Truncate(bytes.Length / 3.0) + 1;

            for (int i = 0; i < bytes.Length; i++)
            {
                if (i % chunkSize == 0)
                {
                    if (i > 0)
                    {
                        chunkSums[chunk++] = chunkSum;
                    }
                    chunkSum = 0;
                }
                chunkSum = (chunkSum + bytes[i]) % 256;
            }
            chunkSums[chunk] = chunkSum;
            return (chunkSums[0] + (chunkSums[1] * 256) + (chunkSums[2] * 65536)).ToString();
        }
    }
}
