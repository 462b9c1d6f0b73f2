using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace EvvoVan.Helpers
{
    /// <summary>
    /// The common functions that do not depend on the session: local network, encryption,
    /// distances and location, and NIF and NSS checks.
    /// </summary>
    public partial class FuncionesGlobales
    {
        /// <summary>
        /// The NIF's check letters, indexed by the number modulo 23.
        /// </summary>
        private const string LetrasNIF = "TRWAGMYFPDXBNJZSQVHLCKE";

        #region RED
        /// <summary>
        /// The device's IPv4 address on its local network (that of the first interface up that is
        /// not loopback); with no network, the loopback address.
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
        /// True when the device has internet access.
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
        /// Encrypts a text to send it to the API: AES-256-CBC with PKCS7 padding, key SHA-256 of
        /// "EvvoVan", zero initialisation vector, result in Base64.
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
        /// Distance in metres between two points (haversine formula). The arguments go in pairs: the
        /// two latitudes, then the two longitudes.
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
        /// The device's current location (medium accuracy, 10 seconds at most); null if it is not
        /// obtained or is cancelled.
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
        /// Checks the letter of a NIF (8 digits and a letter) or of a NIE (X, Y or Z, 7 digits and a
        /// letter; X, Y and Z count as 0, 1 and 2).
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
        /// Computes the two check digits of the Social Security Number from the province (2 digits)
        /// and the number (8 digits): the remainder by 97 of province and number joined, or of
        /// province * 10,000,000 + number when the number is below 10,000,000.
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
