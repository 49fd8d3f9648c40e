using System;
using System.Linq;
using System.Text.RegularExpressions;
using SailPlayPlugin.Views;
using SailPlayPlugin.Views.GuestCheckin;
using SailPlayPlugin.Views.GuestProfile;
using SailPlayPlugin.Views.GuestRegistration;
using SailPlayPlugin.Views.NewCard;
using SailPlayPlugin.Views.OrderGuestInfo;
using SailPlayPlugin.Views.OrderPromocode;
using SailPlayPlugin.Views.SMSKeyboard;
using Xunit;

namespace SailPlayPlugin.Tests
{
    public class GuestScreensTests : IDisposable
    {
        private readonly TestEnvironment env = new TestEnvironment();

        private readonly Guid orderId = Guid.NewGuid();

        public void Dispose() => env.Dispose();

        /// <summary>
        /// The answer is queued before the command runs because the command takes it while
        /// executing. A null answer stands for a keyboard closed without input.
        /// </summary>
        private void Type(RelayCommand<IView> keyboardCommand, string answer)
        {
            env.Front.KeyboardAnswers.Enqueue(answer);
            keyboardCommand.Execute(null);
        }

        private OrderGuestInfoViewModel OrderInfo() => new OrderGuestInfoViewModel(orderId, env.Front, env.Front);

        [Fact]
        public void SmsCodeIsAcceptedOnlyWhenItIsTheSentOne()
        {
            // Building this view model already sends the SMS, so exactly one message for the phone
            // is on the server.
            var viewModel = new SMSKeyboardViewModel("79001112233", env.Front, null);
            var sms = env.Server.Data.Sms.Single(item => item.Phone == "79001112233");

            Type(viewModel.KeyboardCommand, "0000");
            // A wrong code is only rejected on confirm, with one popup.
            viewModel.ConfirmCommand.Execute(null);
            Assert.False(viewModel.IsCorrectSmsCode);
            Assert.Single(env.Front.ErrorPopups);

            // The first four digits of the sent text are taken as the code. Typing it alone is
            // enough to set IsCorrectSmsCode.
            Type(viewModel.KeyboardCommand, Regex.Match(sms.Text, @"\d{4}").Value);
            Assert.True(viewModel.IsCorrectSmsCode);
        }

        [Fact]
        public void CheckinOfUnknownPhoneShowsServerError()
        {
            var viewModel = new GuestCheckinViewModel(orderId, env.Front, env.Front);
            Type(viewModel.PhoneKeyboardCommand, "79990000000");

            viewModel.CheckinCommand.Execute(null);

            // The server's own error message reaches the popup unchanged.
            Assert.Equal(new[] { "User not found" }, env.Front.ErrorPopups);
        }

        [Fact]
        public void RegisteredGuestIsFoundByProfile()
        {
            var viewModel = new GuestRegistrationViewModel(env.Front, orderId, env.Front);
            Type(viewModel.PhoneKeyboardCommand, "79007778899");
            Type(viewModel.NameKeyboardCommand, "Petr");

            viewModel.RegisterCommand.Execute(null);

            // A new profile view model loads the guest from the server, so the name proves the
            // registration reached it.
            Assert.Equal("Petr", new GuestProfileViewModel("79007778899", orderId, env.Front, env.Front).Name);
            Assert.Empty(env.Front.ErrorPopups);
        }

        [Fact]
        public void NewCardIsAttachedToGuest()
        {
            var viewModel = new NewCardViewModel(env.Front, orderId, env.Front);
            Type(viewModel.PhoneKeyboardCommand, "79004445566");
            Type(viewModel.CardNumberKeyboardCommand, "2000002");

            viewModel.AttachCommand.Execute(null);

            // The card is checked on the server's guest record, not in the view model.
            Assert.Contains("2000002", env.Server.Data.Guests.Single(guest => guest.Phone == "79004445566").Cards);
        }

        [Fact]
        public void ProfileShowsPointsAndBindKeepsGuestForOrder()
        {
            var viewModel = new GuestProfileViewModel("79001112233", orderId, env.Front, env.Front);
            Assert.Equal(500, viewModel.Points);

            viewModel.BindCommand.Execute(null);

            // A separate view model sees the phone, so binding stores it for the order rather than
            // in the profile.
            Assert.Equal("79001112233", OrderInfo().Phone);
        }

        [Theory]
        [InlineData("SALE10", "SALE10", 0)]
        [InlineData("NOSUCHCODE", null, 1)]
        public void PromocodeIsKeptOnlyWhenServerKnowsIt(string code, string kept, int popups)
        {
            var viewModel = new OrderPromocodeViewModel(orderId, env.Front, env.Front);
            Type(viewModel.PromocodeKeyboardCommand, code);

            viewModel.ApplyCommand.Execute(null);

            Assert.Equal(kept, OrderInfo().Promocode);
            Assert.Equal(popups, env.Front.ErrorPopups.Count);
        }

        [Fact]
        public void KeyboardClosedWithoutInputKeepsValue()
        {
            var viewModel = new GuestCheckinViewModel(orderId, env.Front, env.Front);
            Type(viewModel.PhoneKeyboardCommand, "79001112233");

            Type(viewModel.PhoneKeyboardCommand, null);

            Assert.Equal("79001112233", viewModel.Phone);
        }
    }
}
