/*
 * Checks RegisterViewModel.ReglasContraseña on its own: an empty string means the password passes,
 * and otherwise the message names the broken rule.
 */
using EvvoVan.ViewModels.Register;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The rules the account jobs rest on.
/// </summary>
public class AccountRulesTests
{
    /// <summary>
    /// Abc123, at 6 characters, passes, while the 13-character password fails on length.
    /// </summary>
    [Theory]
    [InlineData("Abc123", "")]
    [InlineData("Abcdef1234567", "La contraseña debe tener entre 6 y 12 caracteres.")]
    [InlineData("abcdef12", "La contraseña debe incluir mayúsculas, minúsculas y números.")]
    [InlineData("Abcdefgh", "La contraseña debe incluir mayúsculas, minúsculas y números.")]
    [InlineData("Abc123%x", "La contraseña no puede contener el carácter %.")]
    [InlineData("Abcñ1234", "La contraseña no puede contener el carácter Ñ.")]
    public void RegisterPasswordRules(string sPassword, string sMensaje)
    {
        Assert.Equal(sMensaje, RegisterViewModel.ReglasContraseña(sPassword));
    }
}
