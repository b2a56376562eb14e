/*
 * Parses one thermometer frame into Temperatura and ModoDeLectura, choosing the parser by Tipo.
 * T_K3_1 and T_K3_3 decode the bytes as UTF-8 text and cut the reading out at offsets around
 * marker phrases. T_K3_2 and T_THERMODOCK read fixed byte positions. ProcesarTrama records whether
 * the last frame held a usable value. The method returns the Body-mode prompt, an exception
 * message, or "0", and "0" is also returned for rejected frames. Fields keep their values between
 * calls, which T_K3_2 relies on to pair a temperature frame with a later mode frame.
 */
using System;
using System.Text;

namespace BrataLio.ViewModel
{
    public class TermometroModel
    {
        /// <summary>
        /// Reading modes as they appear in frames: surface is 0 and body is 1. Only body mode is
        /// accepted for a reading.
        /// </summary>
        public const int ML_SURFACE = 0;
        public const int ML_BODY = 1;
        public const int ML_COUNT = 2;

        /// <summary>
        /// Frame formats selectable through Tipo. The constructor picks T_K3_1.
        /// </summary>
        public const int T_K3_1 = 1;
        public const int T_K3_2 = 2;
        public const int T_K3_3 = 3;
        public const int T_THERMODOCK = 4;

        public string Nombre { get; set; }
        public int Tipo { get; set; }

        /// <summary>
        /// Serial-port settings, defaulting to 9600 baud and 8 data bits in the constructor.
        /// </summary>
        public long BaudRate { get; set; }
        public int DataBits { get; set; }

        public bool LongitudDeTramaCorrecta { get; set; }
        public bool EsTramaDeTemperatura { get; set; }
        public bool EsTramaDeModoDeLectura { get; set; }

        public float Temperatura { get; set; }
        public int ModoDeLectura { get; set; }

        public bool ProcesarTrama { get; set; }

        public TermometroModel()
        {
            BaudRate = 9600;
            DataBits = 8;

            Temperatura = 0.0f;
            ModoDeLectura = ML_SURFACE;

            Tipo = T_K3_1;

            ProcesarTrama = false;
        }

        public string EstablecerTramaDeBytes(byte[] trama)
        {
            if (Tipo == T_K3_1)
            {
                string TramaUTF8 = System.Text.Encoding.UTF8.GetString(trama);
                int i = -1;

                ProcesarTrama = true;
                // -1 marks that no mode marker has been read from this frame.
                ModoDeLectura = -1;

                try
                {
                    // The mode digit is taken 11 characters after the start of "cfg.mode". In
                    // "xcfg.mode = 1" the marker is at 1, so the digit at 12 gives mode 1. The
                    // check iMode > 0 means a marker at index 0 is ignored.
                    int iMode = TramaUTF8.IndexOf("cfg.mode");
                    if (iMode > 0)
                    {
                        ModoDeLectura = Convert.ToInt32(TramaUTF8.Substring(iMode + 11, 1));
                    }

                    // Any mode other than body stops parsing with the prompt before a temperature
                    // is read. Frames without the marker skip this check.
                    if (iMode > 0 && ModoDeLectura != TermometroModel.ML_BODY)
                    {
                        return "Por favor cambie el modo de lectura del K3 a Body";
                    }

                    if (TramaUTF8.Contains(", weak low"))
                    {
                        // The value starts 8 characters before the marker. In " 36.50 C, weak low"
                        // the marker is at 8, so i is 0.
                        i = TramaUTF8.IndexOf(", weak low") - 8;
                        if (i < 0)
                        {
                            ProcesarTrama = false;
                        }
                    }
                    else if (TramaUTF8.Contains(", weak high"))
                    {
                        // If "T Object" is absent, i stays negative and the frame is not
                        // processed.
                        i = TramaUTF8.IndexOf("T Object");
                        i = i < 0 ? -1 : i + 11;
                        if (i < 0)
                        {
                            ProcesarTrama = false;
                        }
                    }
                    else
                    {
                        ProcesarTrama = false;
                    }
                }
                catch (Exception)
                {
                    // Any failure here, such as a non-digit mode character or a marker too near
                    // the end, leaves the frame unprocessed, and the method falls through to
                    // return "0".
                    ProcesarTrama = false;
                }


                try
                {
                    if (ProcesarTrama)
                    {
                        // Takes six characters, parses them with the current culture's number
                        // format, and rounds to one decimal with ties to even: 36.25 becomes 36.2
                        // and 36.75 becomes 36.8. A substring running past the end throws, and its
                        // message is returned.
                        string Temp = TramaUTF8.Substring(i, 6);
                        Temperatura = (float)Math.Round(Convert.ToDouble(Temp), 1, MidpointRounding.ToEven);
                        return "0";
                    }
                }
                catch (Exception ex)
                {
                    ProcesarTrama = false;
                    return ex.Message;
                }

            }
            else if (Tipo == T_K3_3)
            {
                string TramaUTF8 = System.Text.Encoding.UTF8.GetString(trama);
                int i = -1;

                ProcesarTrama = true;
                ModoDeLectura = -1;

                try
                {
                    int iMode = TramaUTF8.IndexOf("cfg.mode");
                    if (iMode > 0)
                    {
                        ModoDeLectura = Convert.ToInt32(TramaUTF8.Substring(iMode + 11, 1));
                    }

                    if (iMode > 0 && ModoDeLectura != TermometroModel.ML_BODY)
                    {
                        return "Por favor cambie el modo de lectura del K3 a Body";
                    }

                    if (TramaUTF8.Contains(", weak low"))
                    {
                        i = TramaUTF8.IndexOf(", weak low") - 8;
                        if (i < 0)
                        {
                            ProcesarTrama = false;
                        }
                    }
                    else if (TramaUTF8.Contains(", weak high"))
                    {
                        // For ", weak high" the reading starts 6 characters before the marker,
                        // clamped to 0. If that value exceeds 37.5 and "T Object" is present, the
                        // reading is taken 11 characters after "T Object" instead. A parse failure
                        // in this check is swallowed and the first position is kept.
                        i = TramaUTF8.IndexOf(", weak high") - 6;
                        if (i < 0)
                        {
                            i = 0;
                            ProcesarTrama = true;
                        }

                        try
                        {
                            if (Convert.ToDouble(TramaUTF8.Substring(i, 6)) > 37.5)
                            {
                                if (TramaUTF8.Contains("T Object"))
                                {
                                    i = TramaUTF8.IndexOf("T Object") + 11;

                                    if (i >= TramaUTF8.Length)
                                    {
                                        ProcesarTrama = false;
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        ProcesarTrama = false;
                    }
                }
                catch (Exception)
                {
                    ProcesarTrama = false;
                }

                try
                {
                    if (ProcesarTrama)
                    {
                        // Reads five characters here, against six in the T_K3_1 branch, with the
                        // same rounding.
                        string Temp = TramaUTF8.Substring(i, 5);
                        Temperatura = (float)Math.Round(Convert.ToDouble(Temp), 1, MidpointRounding.ToEven);
                        return "0";
                    }
                }
                catch (Exception ex)
                {
                    ProcesarTrama = false;
                    return ex.Message;
                }
            }
            else if (Tipo == T_K3_2)
            {
                // Frames of at least 6 bytes whose first byte is 0x81 carry a temperature, and
                // those starting with 0x91 carry a mode. Every other frame is ignored.
                LongitudDeTramaCorrecta = trama.Length >= 6;
                EsTramaDeTemperatura = LongitudDeTramaCorrecta && trama[0] == 0x81;
                EsTramaDeModoDeLectura = LongitudDeTramaCorrecta && trama[0] == 0x91;

                ProcesarTrama = EsTramaDeTemperatura || EsTramaDeModoDeLectura;

                if (ProcesarTrama)
                {
                    if (EsTramaDeTemperatura)
                    {
                        // Bytes 3 and 4 form a big-endian signed 16-bit value in hundredths,
                        // swapped to suit BitConverter on a little-endian host. 0x0E and 0x42 give
                        // 3650, which is 36.5. This frame alone leaves the value stored and
                        // returns "0" at the end.
                        Temperatura = BitConverter.ToInt16(new byte[2] { trama[4], trama[3] }, 0) / 100.0f;
                    }
                    else if (EsTramaDeModoDeLectura)
                    {
                        // Decoded the same way. 0x81 is accepted alongside ML_BODY as a body mode.
                        ModoDeLectura = BitConverter.ToInt16(new byte[2] { trama[4], trama[3] }, 0);

                        // If a temperature is already stored, a non-body mode returns the prompt.
                        // A body mode with a positive temperature returns "0" and keeps the
                        // reading.
                        if (ModoDeLectura != TermometroModel.ML_BODY && ModoDeLectura != 0x81 && Temperatura != 0.0f)
                        {
                            return "Por favor cambie el modo de lectura del K3 a Body";
                        }

                        if ((ModoDeLectura == TermometroModel.ML_BODY || ModoDeLectura == 0x81) && Temperatura > 0.0f)
                        {
                            return "0";
                        }

                        // In every other case both values reset, so the next temperature frame
                        // starts fresh.
                        ModoDeLectura = ML_SURFACE;
                        Temperatura = 0.0f;
                    }
                }
            }
            else if (Tipo == T_THERMODOCK)
            {
                ProcesarTrama = trama.Length >= 9;
                // Reads bytes 7 and 8; frames shorter than 9 bytes are not processed.
                // Bits 3 and 4 of byte 7 are masked off; the result is in tenths.
                if (ProcesarTrama)
                {
                    // With byte 7 = 0x01 and byte 8 = 0x6D, the value is (1 × 256 + 109) / 10 =
                    // 36.5.
                    Temperatura = (((trama[7] & 0xE7) * 256) + trama[8]) / 10.0f;
                }
            }
            // Also reached for rejected frames and for a Tipo matching no branch, so "0" alone
            // does not mean a new reading arrived.
            return "0";
        }
    }
}
