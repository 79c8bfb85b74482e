/*
 * Carries the server's layout for the login screen as a plain property bag with no logic. Each
 * part of the screen has its own texts, colours and corner values: the page, the banner, the title
 * and description, the frame around the credentials, the user id and password fields, the
 * forgot-password link, and the login and sign-up buttons.
 */
namespace ConclaveApp.TCFModal
{
    /// <summary>
    /// The login screen as the server describes it (texts, images, colours, corners, options).
    /// Colours are hex strings; images are asset names.
    /// </summary>
    public class LogInView
    {
        public string PagebgColor { get; set; }
        public string BannerbgColor { get; set; }
        public string BannerUrl { get; set; }
        public string Titile { get; set; }
        public string Description { get; set; }
        public string LoginDetailFrameBorderColor { get; set; }
        public float LoginDetailFrameCorner { get; set; }
        public string UserIdPlaceHeadingUrl { get; set; }
        public string UserIdPlaceholder { get; set; }
        public string UserIdPlaceholderColor { get; set; }
        public string PasswordPlaceHeadingUrl { get; set; }
        public string PasswordPlaceholder { get; set; }
        public string PasswordPlaceholderColor { get; set; }
        /// <summary>
        /// IsForgotPassword and IsSignUpOption are the two on/off switches; the properties that
        /// follow each one describe the part it switches.
        /// </summary>
        public bool IsForgotPassword { get; set; }
        public string ForgotPasswordText { get; set; }
        public string ForgotPasswordTextColor { get; set; }
        public string LogInbtnText { get; set; }
        public string LogInbtnTextColor { get; set; }
        public string LogInbtnbgColor { get; set; }
        public float LogInbtnCorner { get; set; }
        public bool IsSignUpOption { get; set; }
        public string SignUpbtnText { get; set; }
        public string SignUpbtnTextColor { get; set; }
        public string SignUpbtnbgColor { get; set; }
        public float SignUpbtnCorner { get; set; }
        public string SignUpRedirectUrl { get; set; }
    }
}
