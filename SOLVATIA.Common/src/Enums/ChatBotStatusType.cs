/*
 * Status codes with None as 0 and the other members numbered consecutively from 108550000 to
 * 108550026. The enum has no converter attribute, so Newtonsoft writes it as a number by default,
 * and each numeric value must stay exactly as declared.
 */
namespace SOLVATIA.Common.Enums
{
    public enum ChatBotStatusType
    {
        None = 0,
        /// <summary>
        /// The first of 27 consecutive codes; each later member is one higher than the one before
        /// it.
        /// </summary>
        Success = 108550000,
        Internalerror = 108550001,
        Incorrectrequest = 108550002,
        BDEnotfound = 108550003,
        BDEisnotregisteredinchatbot = 108550004,
        RequestIDalreadyexists = 108550005,
        BDEandASMnotfound = 108550006,
        CreationDateisemptyorinvalid = 108550007,
        TaskStartDateisemptyorinvalid = 108550008,
        TaskEndDateisemptyorinvalid = 108550009,
        Imageslistisempty = 108550010,
        Imagescountexceedslimit = 108550011,
        ParticipantCodeisemptyorinvalid = 108550012,
        ParticipantFirstNameisinvalid = 108550013,
        ParticipantLastNameisinvalid = 108550014,
        ParticipantPatronymicisinvalid = 108550015,
        POSCodeisemptyorinvalid = 108550016,
        POSNameisinvalid = 108550017,
        POSCityisinvalid = 108550018,
        POSRegionisinvalid = 108550019,
        POSAddressisinvalid = 108550020,
        BDEisempty = 108550021,
        BDENameisinvalid = 108550022,
        BDEEmailisemptyorinvalid = 108550023,
        ASMisempty = 108550024,
        AMSNameisinvalid = 108550025,
        ASMEmailisemptyorinvalid = 108550026
    }
}
