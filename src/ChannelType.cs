/*
 * Lists the channels an interaction can come through, each with a fixed number, a plain
 * Description text, a LocalizedDescription key and an IsActive flag. The numbers run from 0 to 10,
 * with Unknown and Other set apart at 98 and 99. The Description text is what
 * EnumExtensionsMethods.ToDescription returns, so ChannelType.Email.ToDescription() gives "Email".
 */
using ZALTEVAN.Comun.Localization;
using System.ComponentModel;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    public enum ChannelType
    {
        [Description("Telefónico2")]
        [LocalizedDescription("ECanal_Telefonico")]
        [IsActive(true)]
        Phone = 0,
        [LocalizedDescription("ECanal_Email")]
        [Description("Email")]
        [IsActive(true)]
        Email = 1,
        /// <summary>
        /// Fax, Web and Sms are the only members whose IsActive flag is false.
        /// </summary>
        [LocalizedDescription("ECanal_Fax")]
        [Description("Fax")]
        [IsActive(false)]
        Fax = 2,
        [LocalizedDescription("ECanal_Web")]
        [Description("Web")]
        [IsActive(false)]
        Web = 3,
        [LocalizedDescription("ECanal_Sms")]
        [Description("Sms")]
        [IsActive(false)]
        Sms = 4,
        [LocalizedDescription("ECanal_Twitter")]
        [Description("Twitter")]
        [IsActive(true)]
        Twitter = 5,
        [LocalizedDescription("ECanal_Chat")]
        [Description("Chat")]
        [IsActive(true)]
        Chat = 6,
        [LocalizedDescription("ECanal_Facebook_Messenger")]
        [Description("Facebook_Messenger")]
        [IsActive(true)]
        FacebookMessenger = 7,
        [LocalizedDescription("ECanal_Whatsapp")]
        [Description("Whatsapp")]
        [IsActive(true)]
        Whatsapp = 8,
        [LocalizedDescription("ECanal_Telegram")]
        [Description("Telegram")]
        [IsActive(true)]
        Telegram = 9,
        [LocalizedDescription("ECanal_Instagram_Messenger")]
        [Description("Instagram_Messenger")]
        [IsActive(true)]
        InstagramMessenger = 10,
        /// <summary>
        /// Unknown and Other are kept at 98 and 99, outside the 0 to 10 run, so new channels can
        /// take 11 onward without clashing with them.
        /// </summary>
        [LocalizedDescription("ECanal_Unknown")]
        [Description("Desconocido")]
        [IsActive(true)]
        Unknown = 98,
        [LocalizedDescription("ECanal_Other")]
        [Description("Otro")]
        [IsActive(true)]
        Other = 99,
    }
}
