using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace EvvoVan.Helpers
{
    /// <summary>
    /// Las funciones comunes que no dependen de la sesión: red local, cifrado, distancias y
    /// ubicación, y comprobación de NIF y NSS.
    /// </summary>
    public partial class FuncionesGlobales
    {
        /// <summary>
        /// Letras de control del NIF, indexadas por el número módulo 23.
        /// </summary>
        private const string LetrasNIF = "TRWAGMYFPDXBNJZSQVHLCKE";

        #region RED
        /// <summary>
        /// Dirección IPv4 del dispositivo en su red local (la de la primera interfaz activa que no
        /// es de bucle); sin red, la de bucle.
        /// </summary>
        public Task<string> GetIP()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    foreach (UnicastIPAddressInformation direccion in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (direccion.Address.AddressFamily == AddressFamily.InterNetwork)
                            return Task.FromResult(direccion.Address.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }

            return Task.FromResult(System.Net.IPAddress.Loopback.ToString());
        }

        /// <summary>
        /// True cuando el dispositivo tiene salida a internet.
        /// </summary>
        public bool AccesoAInternet()
        {
            try
            {
                return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region CIFRADO
        /// <summary>
        /// Cifra un texto para enviarlo a la API: AES-256-CBC con relleno PKCS7, clave SHA-256 de
        /// "EvvoVan", vector de inicio a ceros, resultado en Base64.
        /// </summary>
        public string Encrypt(string sTexto)
        {
            using Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("EvvoVan"));
            aes.IV = new byte[16];
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            byte[] bytes = Encoding.UTF8.GetBytes(sTexto ?? "");
            using ICryptoTransform cifrador = aes.CreateEncryptor();
            return Convert.ToBase64String(cifrador.TransformFinalBlock(bytes, 0, bytes.Length));
        }
        #endregion

        #region UBICACIÓN
        /// <summary>
        /// Distancia en metros entre dos puntos (fórmula del semiverseno). Los argumentos van por
        /// pares: las dos latitudes y luego las dos longitudes.
        /// </summary>
        public double GetDistance(double lat1, double lat2, double lon1, double lon2)
        {
            const double RadioTierra = 6371000d;

            double dLat = GradosARadianes(lat2 - lat1);
            double dLon = GradosARadianes(lon2 - lon1);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(GradosARadianes(lat1)) * Math.Cos(GradosARadianes(lat2)) *
                       Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            return RadioTierra * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double GradosARadianes(double grados)
        {
            return grados * Math.PI / 180d;
        }

        /// <summary>
        /// Ubicación actual del dispositivo (precisión media, 10 segundos como máximo); null si no
        /// se obtiene o se cancela.
        /// </summary>
        public async Task<Location> GetCurrentLocation(CancellationTokenSource cts)
        {
            try
            {
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                return await Geolocation.Default.GetLocationAsync(request, cts.Token);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region DOCUMENTOS DE IDENTIDAD
        /// <summary>
        /// Comprueba la letra de un NIF (8 cifras y letra) o de un NIE (X, Y o Z, 7 cifras y
        /// letra; X, Y y Z valen 0, 1 y 2).
        /// </summary>
        public bool LetraNIF(string sNIF)
        {
            if (string.IsNullOrWhiteSpace(sNIF))
                return false;

            string sValor = sNIF.Trim().ToUpper().Replace("-", "").Replace(" ", "");
            if (sValor.Length != 9)
                return false;

            string sNumero = sValor.Substring(0, 8);
            int iPrefijoNIE = "XYZ".IndexOf(sNumero[0]);
            if (iPrefijoNIE >= 0)
                sNumero = iPrefijoNIE.ToString() + sNumero.Substring(1);

            if (!int.TryParse(sNumero, out int iNumero) || !sNumero.All(char.IsDigit))
                return false;

            return LetrasNIF[iNumero % 23] == sValor[8];
        }

        /// <summary>
        /// Calcula los dos dígitos de control del Número de la Seguridad Social a partir de la
        /// provincia (2 cifras) y el número (8 cifras): el resto entre 97 de provincia y número
        /// juntos, o de provincia * 10.000.000 + número cuando el número es menor de 10.000.000.
        /// </summary>
        public string CompruebaNSS(string sProvincia, string sNumero, string sDC)
        {
            long lProvincia = long.Parse(sProvincia);
            long lNumero = long.Parse(sNumero);

            long lBase = lNumero < 10000000
                ? lProvincia * 10000000 + lNumero
                : long.Parse(sProvincia + sNumero);

            return (lBase % 97).ToString("00");
        }
        #endregion
    }
}
