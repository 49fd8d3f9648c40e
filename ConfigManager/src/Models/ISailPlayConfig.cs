/*
 * Contract for loyalty settings: server address, store department id and key, PIN code, and
 * switches for SMS check-in verification, bonus write-off and cheque processing.
 */
namespace ConfigManager.Models
{
    public interface ISailPlayConfig
    {
        bool IsEnabledPhoneCheckinSmsVerefication { get; set; }
        int PinCode { get; set; }
        string Server { get; set; }
        int StoreDepartmentId { get; set; }
        int StoreDepartmentKey { get; set; }

        bool EnabledBonusWriteOff { get; set; }

        bool EnabledChequeProcessor { get; set; }
    }
}
