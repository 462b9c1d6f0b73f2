/*
 * A MAUI Label subclass that adds no behaviour: its constructor is empty, so it acts as a plain
 * Label.
 */
using Microsoft.Maui.Controls;

namespace EvvoVan.Controls.SMS
{
    public class SMSHyperLinkLabel : Label
    {
        #region Constructadores
        public SMSHyperLinkLabel()
        {
        }
        #endregion
    }
}
