/*
 * Handles a posted device registration form by checking it against the access manager's rules and
 * the stored device account. Any rejection is logged as a warning and answered with 403. On
 * success it creates a random 16-character password and sends it to the device as JSON. Only after
 * that reply is sent does it store the password on the account and lock it. RegistrationRequest
 * parses and validates the form, RegistrationResponse shapes the reply, and GenerateCode supplies
 * the password.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using HttpServer;
using HttpServer.Exceptions;
using BosMon.BosMonClasses;
using BosMon.Data.Serialization;
using BosMon.UserManagement;
using BosMon.Utils;
using TelegramNetIO;

internal sealed class DeviceRegistrationPage : HttpPageBase
{
    public DeviceRegistrationPage() : base(Common.HTTP_REGISTRATION_MODULE)
    {
    }

    private static string GenerateCode(int length)
    {
        const string charSet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        var buff = new byte[1];
        using (var rng = new RNGCryptoServiceProvider())
        {
            rng.GetNonZeroBytes(buff);
            // Only this buffer of length non-zero bytes is used, one byte per output character.
            buff = new byte[length];
            rng.GetNonZeroBytes(buff);
        }
        var result = new StringBuilder(length);
        // Each byte is reduced modulo the 36-character set, so the result holds only upper-case
        // letters and digits; for example byte 37 gives 37 % 36 = 1, which maps to 'B'.
        foreach (var b in buff)
            result.Append(charSet[b % charSet.Length]);
        return result.ToString();
    }

    public override async Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken cancellationToken)
    {
        var accessManager = Host.GetAccessManager();
        var http = HttpServerPlugin.GetInstance();
        var form = new RegistrationRequest();
        if (!accessManager.AllowDeviceRegistration)
            return HttpStatusCode.Forbidden; // Device registration is currently forbidden
        // Throws BadRequestException before any account lookup when a form field is missing.
        form.ReadRequestForm(context);
        // The account is looked up under a fixed prefix joined to the submitted name, so only
        // entries stored with that prefix can match.
        if (!accessManager.Accounts.TryGetValue<IDeviceAccountSettings>(StringTable.ie(-1719608698) + form.AccountName, out var userAccount))
        { // Username does not exist in list
            Host.AddMessage(MessageType.Warning, $"Device registration form was successfully sent, but username ({form.AccountName}) is wrong.");
            return HttpStatusCode.Forbidden;
        }
        // A locked account is refused only while re-registration is prevented; otherwise it falls
        // through and must present its current stored password.
        if (userAccount.PasswordLocked && accessManager.PreventDeviceReregistration)
        { // Username has changed password (mostly received) & re-registration of locked devices is not allowed
            Host.AddMessage(MessageType.Warning, $"Device registration for account '{((IAccountSettings)userAccount).UserName}' is not allowed. No changes made.");
            return HttpStatusCode.Forbidden;
        }
        if (!string.IsNullOrEmpty(((IAccountSettings)userAccount).Password))
        {
            if (!((IAccountSettings)userAccount).Password.Equals(form.Password))
            { // Username's password has been set before & not matched
                Host.AddMessage(MessageType.Warning, $"Device registration for account '{((IAccountSettings)userAccount).UserName}' is wrong. Password not matched.");
                return HttpStatusCode.Forbidden;
            }
        }
        else if (!string.IsNullOrEmpty(accessManager.DefaultRegistrationPassword) && !accessManager.DefaultRegistrationPassword.Equals(form.Password))
        { // Username's password has not been set before, so the default device registration password is checked & not matched
            Host.AddMessage(MessageType.Warning, $"Device registration for account '{((IAccountSettings)userAccount).UserName}' is wrong. Password not matched.");
            return HttpStatusCode.Forbidden;
        }
        var newPassword = GenerateCode(16);
        var serializer = new BosMonJsonSerializationWriter(false, 0);
        var jsonString = serializer.Serialize(new RegistrationResponse(newPassword, StringTable.ie(-1719608447)));
        // The reply goes out before the account changes, so if RespondAsync throws the account
        // keeps its previous password and lock state.
        await context.RespondAsync(jsonString, "application/json", cancellationToken).ConfigureAwait(false);
        ((IAccountSettings)userAccount).Password = newPassword;
        // The lock is what the check above reads to refuse later attempts when re-registration is
        // prevented.
        userAccount.PasswordLocked = true;
        Host.AddMessage(MessageType.Info, $"Device with IP address '{IPAddressEx.ToString(context.Request.RemoteEndPoint.Address)}' was successfully issued a password.");
        return HttpStatusCode.OK;
    }

    private sealed class RegistrationResponse : IBosMonSerializable
    {
        public string Password;
        public string Status;

        public RegistrationResponse(string password, string status)
        {
            this.Password = password;
            this.Status = status;
        }
        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            writer.Begin();
            writer.Write(nameof(Password), Password);
            // The JSON carries the status string under the key "Dummy", next to the new password.
            writer.Write("Dummy", Status);
            writer.End();
        }
        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo) => StringTable.ie(-1719614439);
    }
    private sealed class RegistrationRequest
    {
        public string AccountName;
        public string Password;

        public void ReadRequestForm(IBosMonHttpListenerContext context)
        {
            AccountName = context.RequestFormDataValue("UserName");
            Password = context.RequestFormDataValue(nameof(Password));
            // The account name must be non-empty, but an empty password is accepted; only a
            // missing password field is rejected.
            if (string.IsNullOrEmpty(AccountName) || Password == null)
                throw new BadRequestException(HttpStatusCode.BadRequest.ToString());
        }
    }
}
