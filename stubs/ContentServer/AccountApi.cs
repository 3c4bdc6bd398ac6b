// Stand-in for the publisher's account service: accounts are read from and written to accounts.json in the data
// folder, registered devices and their sessions to devices.json beside it. Not the real service.
using System.Security.Cryptography;
using System.Text.Json;

namespace ContentServer
{
    /// <summary>
    /// The account endpoints: sign in, reset password, change password, sign out and ping.
    /// </summary>
    public static class AccountApi
    {
        private const int MaxDevices = 2;
        private static readonly object Gate = new object();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };
        private static string accountsFile;
        private static string devicesFile;

        /// <summary>A sign-in request.</summary>
        public record SignInRequest(string Email, string Password, string CountryCode, string DeviceId);

        /// <summary>A request for a new temporary password.</summary>
        public record ResetRequest(string Email, string CountryCode, string DeviceId);

        /// <summary>A password change by the signed-in user.</summary>
        public record ChangeRequest(string NewPassword);

        /// <summary>An account as accounts.json holds it.</summary>
        public class Account
        {
            /// <summary>Sign-in email.</summary>
            public string Email { get; set; }

            /// <summary>Country code the account belongs to.</summary>
            public string Country { get; set; }

            /// <summary>Current password.</summary>
            public string Password { get; set; }

            /// <summary>The subscriber's full name.</summary>
            public string FullName { get; set; }

            /// <summary>True when the password was issued by a reset and must be changed.</summary>
            public bool Temporary { get; set; }
        }

        /// <summary>A device registered to an account, with its session token (null when signed out).</summary>
        public class Device
        {
            /// <summary>Account email.</summary>
            public string Email { get; set; }

            /// <summary>Account country code.</summary>
            public string Country { get; set; }

            /// <summary>The device's id.</summary>
            public string DeviceId { get; set; }

            /// <summary>The session token, or null.</summary>
            public string Token { get; set; }
        }

        /// <summary>
        /// Maps the account endpoints over the data folder.
        /// </summary>
        public static void Map(WebApplication app, string dataDir)
        {
            accountsFile = Path.Combine(dataDir, "accounts.json");
            devicesFile = Path.Combine(dataDir, "devices.json");
            app.MapPost("/api/ping", () => Results.Json(new { ok = true }));
            app.MapPost("/api/signin", (SignInRequest request) => SignIn(request));
            app.MapPost("/api/resetpassword", (ResetRequest request) => Reset(request));
            app.MapPost("/api/changepassword", (HttpRequest http, ChangeRequest request) => Change(BearerToken(http), request));
            app.MapPost("/api/signout", (HttpRequest http) => SignOut(BearerToken(http)));
        }

        /// <summary>
        /// The email of the account a token was issued to, or null when the token is unknown or signed out.
        /// </summary>
        public static string EmailForToken(string token)
        {
            lock (Gate)
            {
                return FindSession(token)?.Email;
            }
        }

        private static IResult SignIn(SignInRequest request)
        {
            lock (Gate)
            {
                var accounts = Load<Account>(accountsFile);
                var account = accounts.Find(a => Same(a.Email, a.Country, request.Email, request.CountryCode));
                if (account == null)
                {
                    return Error(404, "No account with this email in this country.");
                }
                if (account.Password != request.Password)
                {
                    return Error(403, "The email and/or password is incorrect.");
                }
                if (string.IsNullOrEmpty(request.DeviceId))
                {
                    return Error(400, "A device id is required.");
                }
                var devices = Load<Device>(devicesFile);
                var mine = devices.FindAll(d => Same(d.Email, d.Country, account.Email, account.Country));
                var device = mine.Find(d => d.DeviceId == request.DeviceId);
                if (device == null)
                {
                    if (mine.Count >= MaxDevices)
                    {
                        return Error(534, "There are already 2 devices registered with this email address.");
                    }
                    device = new Device { Email = account.Email, Country = account.Country, DeviceId = request.DeviceId };
                    devices.Add(device);
                }
                device.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                Save(devicesFile, devices);
                return Results.Json(new
                {
                    email = account.Email,
                    fullName = account.FullName,
                    countryCode = account.Country,
                    needChangePassword = account.Temporary,
                    token = device.Token
                });
            }
        }

        private static IResult Reset(ResetRequest request)
        {
            lock (Gate)
            {
                var accounts = Load<Account>(accountsFile);
                var account = accounts.Find(a => Same(a.Email, a.Country, request.Email, request.CountryCode));
                if (account == null)
                {
                    return Error(404, "No account with this email in this country.");
                }
                var mine = Load<Device>(devicesFile).FindAll(d => Same(d.Email, d.Country, account.Email, account.Country));
                if (mine.Count >= MaxDevices && !mine.Exists(d => d.DeviceId == request.DeviceId))
                {
                    return Error(534, "This device is not registered and the account's devices must be reset.");
                }
                account.Password = RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyz23456789", 8);
                account.Temporary = true;
                Save(accountsFile, accounts);
                // No mail goes out from the stand-in: the temporary password is in accounts.json and on the console.
                Console.WriteLine($"Temporary password for {account.Email} ({account.Country}): {account.Password}");
                return Results.Json(new { sent = true });
            }
        }

        private static IResult Change(string token, ChangeRequest request)
        {
            lock (Gate)
            {
                var device = FindSession(token);
                if (device == null)
                {
                    return Error(401, "The session is not valid.");
                }
                if (request.NewPassword == null || request.NewPassword.Length < 6)
                {
                    return Error(400, "The password must be at least 6 characters.");
                }
                var accounts = Load<Account>(accountsFile);
                var account = accounts.Find(a => Same(a.Email, a.Country, device.Email, device.Country));
                if (account == null)
                {
                    return Error(404, "No account with this email in this country.");
                }
                account.Password = request.NewPassword;
                account.Temporary = false;
                Save(accountsFile, accounts);
                return Results.Json(new { changed = true });
            }
        }

        private static IResult SignOut(string token)
        {
            lock (Gate)
            {
                var devices = Load<Device>(devicesFile);
                var device = string.IsNullOrEmpty(token) ? null : devices.Find(d => d.Token == token);
                if (device == null)
                {
                    return Error(401, "The session is not valid.");
                }
                device.Token = null;
                Save(devicesFile, devices);
                return Results.Json(new { signedOut = true });
            }
        }

        private static Device FindSession(string token)
        {
            return string.IsNullOrEmpty(token) ? null : Load<Device>(devicesFile).Find(d => d.Token == token);
        }

        /// <summary>
        /// The token of the request's "Authorization: Bearer" header, or null when it has none.
        /// </summary>
        internal static string BearerToken(HttpRequest http)
        {
            string header = http.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring(7).Trim() : null;
        }

        private static bool Same(string email, string country, string otherEmail, string otherCountry)
        {
            return string.Equals(email, otherEmail?.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(country, otherCountry, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An error answer: HTTP status code with the JSON body {"code", "message"}.
        /// </summary>
        internal static IResult Error(int code, string message)
        {
            return Results.Json(new { code, message }, statusCode: code);
        }

        private static List<T> Load<T>(string file)
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<List<T>>(File.ReadAllText(file), JsonOptions) ?? new List<T>() : new List<T>();
        }

        private static void Save<T>(string file, List<T> items)
        {
            File.WriteAllText(file, JsonSerializer.Serialize(items, JsonOptions));
        }
    }
}
