/*
 * Makes a four-digit code and texts it to the phone when built, then compares each typed code with
 * it. Every change of Code reports the match through onValueChange, and ConfirmCommand closes the
 * view only on a match.
 */
using System;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.Views.SMSKeyboard
{
    /// <summary>
    /// Sends a random 4-digit code to the guest's phone and checks the code that is typed in.
    /// </summary>
    public class SMSKeyboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Next's upper bound is exclusive, so the code runs from 1000 to 9999 and always has
        /// exactly four digits.
        /// </summary>
        private readonly string smsCode = new Random().Next(1000, 10000).ToString();
        private readonly IViewManager viewManager;
        private readonly Action<bool> onValueChange;
        private string code;

        public SMSKeyboardViewModel(string phone, IViewManager viewManager, Action<bool> onValueChange)
        {
            this.viewManager = viewManager;
            this.onValueChange = onValueChange;
            // IsDone's result is not checked, so construction goes on whatever the send returned.
            IsDone(SenderClient.SendSms(phone, $"Код подтверждения: {smsCode}"), viewManager);
        }

        public string Code
        {
            get => code;
            set
            {
                code = value;
                IsCorrectSmsCode = code == smsCode;
                onValueChange?.Invoke(IsCorrectSmsCode);
                OnPropertyChanged();
            }
        }

        public bool IsCorrectSmsCode { get; private set; }

        public RelayCommand<IView> KeyboardCommand => new RelayCommand<IView>(view =>
            Code = ShowKeyboard(viewManager, view, "Введите код из SMS", Code, 4));

        /// <summary>
        /// Closes the dialog only when the code is right.
        /// </summary>
        public RelayCommand<IView> ConfirmCommand => new RelayCommand<IView>(view =>
        {
            if (IsCorrectSmsCode)
                view?.Close();
            else
                viewManager.ShowErrorPopup("Неверный код из SMS");
        });
    }
}
