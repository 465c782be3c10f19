// Stand-in for the GoogleCaptchaComponent package's event arguments; Google's reCAPTCHA service
// can't be reached from here (see GoogleRecaptcha.razor beside this file).
namespace GoogleCaptchaComponent.Events
{
    public class CaptchaSuccessEventArgs
    {
        public CaptchaSuccessEventArgs(string captchaResponse)
        {
            CaptchaResponse = captchaResponse;
        }

        public string CaptchaResponse { get; }
    }

    public class CaptchaTimeOutEventArgs
    {
        public CaptchaTimeOutEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }
}
