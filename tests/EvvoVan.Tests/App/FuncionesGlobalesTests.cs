/*
 * Pins the results of the shared helper class: the distance in metres between two coordinates, the
 * check letter of Spanish NIF and NIE numbers, the two control digits of a Social Security number,
 * and text encryption that a plain AES decryptor must be able to undo.
 */
using System.Security.Cryptography;
using System.Text;
using EvvoVan.Helpers;

namespace EvvoVan.Tests.App;

public class FuncionesGlobalesTests
{
    private readonly FuncionesGlobales fg = new();

    [Fact]
    public void DistanceIsInMetresWithBothLatitudesFirst()
    {
        // Madrid (Puerta del Sol) - Barcelona (Plaça de Catalunya).
        Assert.InRange(fg.GetDistance(40.4168, 41.3874, -3.7038, 2.1686), 504_000, 506_000);
        // A thousandth of a degree of latitude, the scale of a work site's radius.
        Assert.InRange(fg.GetDistance(40.0, 40.001, -3.0, -3.0), 110, 112);
    }

    [Fact]
    public void NifAndNieLettersAreChecked()
    {
        // 12345678 mod 23 = 14, and 14 is the position of Z in the standard check-letter table, so
        // Z is the only letter accepted here.
        Assert.True(fg.LetraNIF("12345678Z"));
        Assert.True(fg.LetraNIF(" 12345678-z "));
        Assert.False(fg.LetraNIF("12345678A"));
        // For an NIE the leading X or Y counts as 0 or 1, giving 1234567 mod 23 = 19 (L) and
        // 11234567 mod 23 = 10 (X).
        Assert.True(fg.LetraNIF("X1234567L"));
        Assert.True(fg.LetraNIF("Y1234567X"));
        Assert.False(fg.LetraNIF("1234567Z"));
        Assert.False(fg.LetraNIF("1234A678Z"));
    }

    [Fact]
    public void NssControlDigitsFollowBothNumberRanges()
    {
        // Eight digits are appended to the province, so 2812345678 mod 97 = 40; below 10,000,000
        // the number is added to 28 × 10^7 instead, so 281234567 mod 97 = 42.
        Assert.Equal("40", fg.CompruebaNSS("28", "12345678", "00"));
        Assert.Equal("42", fg.CompruebaNSS("28", "01234567", "00"));
    }

    [Fact]
    public void EncryptedTextDecryptsWithTheSharedScheme()
    {
        string cifrado = fg.Encrypt("Contraseña1");

        using Aes aes = Aes.Create();
        // The decryptor only recovers the text while this key derivation and IV match the ones
        // Encrypt uses.
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("EvvoVan"));
        aes.IV = new byte[16];
        byte[] datos = Convert.FromBase64String(cifrado);
        string claro = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(datos, 0, datos.Length));

        Assert.Equal("Contraseña1", claro);
    }
}
