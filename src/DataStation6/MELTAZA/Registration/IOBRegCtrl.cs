using System;

namespace MELTAZA.Registration
{
    /// <summary>
    /// What a host sees of a registration control (091 OBRegCtrl).
    /// </summary>
    public interface IOBRegCtrl
    {
        event EventHandler<MELTAZA.ELNOREN.Tools.TranslationEventArgs> RequestTranslation;
        bool IsRegisteredApplication { get; }
        string Messages { get; set; }
        void Initialize();
        bool ValidateRegistration();
        void RegisterApplicationSelectionChanged(RegisterableProduct product);
    }
}
