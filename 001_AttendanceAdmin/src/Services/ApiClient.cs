using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using AttendanceAdmin.Models;

namespace AttendanceAdmin.Services;

/// <summary>
/// Talks to the backend REST API and owns the session token.
/// </summary>
public class ApiClient
{
    /// <summary>
    /// Reading matches names in any case; writing uses snake_case and leaves out nulls.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    // Used only when a request carries a Dictionary body: there a null value
    // is sent explicitly instead of being left out.
    private static readonly JsonSerializerOptions JsonKeepNulls = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
    };

    /// <summary>
    /// One client for the app's lifetime; the Bearer header set on it goes with every later
    /// request. The timeout also covers file transfers, whose bodies are read whole.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(20) };
    private string _baseUrl = "";

    /// Raised when the stored session has lapsed (or the subscription stopped)
    /// mid-use.
    public event Action? SessionExpired;

    public UserInfo? User { get; private set; }
    public string? Token { get; private set; }
    /// <summary>
    /// An exact, case-sensitive match on the role string.
    /// </summary>
    public bool IsAdmin => User?.Role == "admin";

    /// <summary>
    /// Signs in and keeps the session token and user for the following requests.
    /// </summary>
    public async Task LoginAsync(string serverUrl, string username, string password)
    {
        SetBaseUrl(serverUrl);
        // The login request must not carry a previous session's token.
        _http.DefaultRequestHeaders.Authorization = null;
        var result = await SendAsync<LoginResult>(HttpMethod.Post, "/auth/login", new { username, password });
        // Nothing is installed if the request throws.
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Token);
        Token = result.Token;
        User = result.User;
    }

    /// <summary>
    /// Points the client at a server without touching the current session.
    /// </summary>
    public void UseServer(string serverUrl)
    {
        SetBaseUrl(serverUrl);
    }

    /// <summary>
    /// Installs a token the app has just obtained another way; the user record
    /// stays as it is.
    /// </summary>
    public void UpdateToken(string token)
    {
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        Token = token;
    }

    /// <summary>
    /// Switches to another account's session: installs the stored token and
    /// user record, so the next API call runs as that account with that role.
    /// </summary>
    public void SwitchSession(string token, UserInfo user)
    {
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        Token = token;
        User = user;
    }

    /// <summary>
    /// Tries to reuse a stored token. Returns false (and forgets it) when the
    /// session has expired, so the caller can fall back to the login screen.
    /// </summary>
    public async Task<bool> ResumeAsync(string serverUrl, string token)
    {
        // SetBaseUrl also throws ApiException, so a bad or insecure stored URL returns false as
        // well.
        try
        {
            SetBaseUrl(serverUrl);
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var me = await SendAsync<UserInfo>(HttpMethod.Get, "/auth/me", null);
            // Token and User are kept only once /auth/me accepts the token.
            Token = token;
            User = me;
            return true;
        }
        catch (ApiException)
        {
            Logout();
            return false;
        }
    }

    private void SetBaseUrl(string serverUrl) => _baseUrl = BaseUrl(serverUrl);

    /// <summary>
    /// The server address as requests use it: https unless given, plain http only for loopback.
    /// </summary>
    internal static string BaseUrl(string serverUrl)
    {
        var url = serverUrl.Trim().TrimEnd('/');
        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            url = "https://" + url;
        }
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Host))
        {
            throw new ApiException(0, "url", Loc.T("err_url"));
        }
        // A password must never travel in the clear. Plain http is accepted only
        // for a loopback address, where it never leaves this machine.
        if (uri.Scheme == Uri.UriSchemeHttp && !uri.IsLoopback)
        {
            throw new ApiException(0, "insecure", Loc.T("err_insecure"));
        }
        return url;
    }

    /// <summary>
    /// Only local state is cleared; the server is not contacted.
    /// </summary>
    public void Logout()
    {
        _http.DefaultRequestHeaders.Authorization = null;
        User = null;
        Token = null;
    }

    public Task<T> GetAsync<T>(string path) => SendAsync<T>(HttpMethod.Get, path, null);
    public Task<T> PostAsync<T>(string path, object body) => SendAsync<T>(HttpMethod.Post, path, body);
    public Task<T> PutAsync<T>(string path, object body) => SendAsync<T>(HttpMethod.Put, path, body);
    public Task<T> DeleteAsync<T>(string path) => SendAsync<T>(HttpMethod.Delete, path, null);

    /// <summary>
    /// Takes a raw upload instead of JSON: the body is the file itself, the
    /// name and type ride in headers, so a report costs its size in bytes only.
    /// </summary>
    public async Task<T> PostBytesAsync<T>(string path, byte[] data, string fileName, string mime)
    {
        // The path must start with "/", since it is appended directly after "/api".
        using var request = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "/api" + path);
        request.Content = new ByteArrayContent(data);
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // Escaping keeps non-ASCII and separator characters out of the header, so the server has
        // to unescape the name.
        request.Headers.Add("X-File-Name", Uri.EscapeDataString(fileName));
        request.Headers.Add("X-File-Type", mime);
        return await SendRequestAsync<T>(request);
    }

    /// <summary>Fetches a file as raw bytes, with its download name from the response.</summary>
    public async Task<(byte[] Data, string Name)> GetBytesAsync(string path, string fallbackName)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "/api" + path);
        HttpResponseMessage response;
        try
        {
            response = await _http.SendAsync(request);
        }
        catch (TaskCanceledException)
        {
            throw new ApiException(0, "timeout", Loc.T("err_timeout"));
        }
        catch (HttpRequestException)
        {
            throw new ApiException(0, "network", Loc.T("err_network"));
        }
        using (response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // ThrowFor always throws, so the code below runs only for a success status.
                var errorText = await response.Content.ReadAsStringAsync();
                ThrowFor(response, errorText);
            }
            // The encoded filename* form is preferred over the plain one, which may still carry
            // its quotes.
            var name = response.Content.Headers.ContentDisposition?.FileNameStar
                       ?? response.Content.Headers.ContentDisposition?.FileName?.Trim('"')
                       ?? fallbackName;
            return (await response.Content.ReadAsByteArrayAsync(), name);
        }
    }

    private async Task<T> SendAsync<T>(HttpMethod method, string path, object? body)
    {
        using var request = new HttpRequestMessage(method, _baseUrl + "/api" + path);
        if (body != null)
        {
            // Dictionary keys are sent as written: the naming policy does not rename them.
            var options = body is System.Collections.IDictionary ? JsonKeepNulls : Json;
            request.Content = JsonContent.Create(body, body.GetType(), options: options);
        }
        return await SendRequestAsync<T>(request);
    }

    private async Task<T> SendRequestAsync<T>(HttpRequestMessage request)
    {
        HttpResponseMessage response;
        try
        {
            response = await _http.SendAsync(request);
        }
        catch (TaskCanceledException)
        {
            throw new ApiException(0, "timeout", Loc.T("err_timeout"));
        }
        catch (HttpRequestException)
        {
            throw new ApiException(0, "network", Loc.T("err_network"));
        }
        using (response)
        {
            var text = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                ThrowFor(response, text);
            }

            try
            {
                // A body of literal "null" gives the "empty" error, while an empty or malformed
                // body gives "bad_response".
                return JsonSerializer.Deserialize<T>(text, Json)
                       ?? throw new ApiException(0, "empty", Loc.T("err_bad_response"));
            }
            catch (JsonException)
            {
                throw new ApiException(0, "bad_response", Loc.T("err_bad_response"));
            }
        }
    }

    /// <summary>
    /// Turns a failed reply into the right exception - and, for a lapsed
    /// session, signs out and raises <see cref="SessionExpired"/>. The
    /// account must never be left looking signed in after the server has
    /// forgotten it.
    /// </summary>
    private void ThrowFor(HttpResponseMessage response, string text)
    {
        var code = "error";
        // These defaults stay when the error body is not JSON or lacks the fields.
        var message = Loc.T("err_generic", (int)response.StatusCode);
        try
        {
            var err = JsonSerializer.Deserialize<ApiError>(text, Json);
            if (!string.IsNullOrEmpty(err?.Error)) code = err.Error;
            if (!string.IsNullOrEmpty(err?.Message)) message = err.Message;
        }
        catch (JsonException)
        {
            // body was not JSON (e.g. an HTML page) - keep defaults
        }

        var status = (int)response.StatusCode;
        // Only a signed-in user can lapse: a failed login or resume (User still null) throws
        // without signing out or raising SessionExpired.
        var expired = User != null && (status == 401 || code == "subscription_inactive");
        if (expired)
        {
            Logout();
        }
        // The exception is built after Logout and the event is raised only after that, so handlers
        // already see the signed-out state and the error still reaches the caller.
        var ex = new ApiException(status, code, Translate(code, message));
        if (expired) SessionExpired?.Invoke();
        throw ex;
    }

    /// <summary>
    /// Some codes are thrown with several different messages on the server;
    /// the display depends on which one it was, not just the code.
    /// </summary>
    private static string Translate(string code, string message) => code switch
    {
        "unauthorized" => message.Contains("wrong username") ? Loc.T("err_login") : Loc.T("err_session"),
        "too_many_attempts" => Loc.T("err_too_many"),
        "wrong_password" => Loc.T("err_wrong_password"),
        "subscription_inactive" => Loc.T("err_subscription"),
        "invalid_code" => Loc.T("err_support_code"),
        "not_linked" => Loc.T("err_not_linked"),
        "employee_limit" => Loc.T("err_employee_limit"),
        "dortania_unavailable" => Loc.T("err_dortania"),
        "cannot_change_self" => Loc.T("err_change_self"),
        "forbidden" => Loc.T("err_forbidden"),
        "conflict" => Loc.T("err_conflict"),
        "not_found" => Loc.T("err_not_found"),
        "server_error" => Loc.T("err_server"),
        "file_too_large" => Loc.T("err_file_too_large"),
        "bad_file_type" => Loc.T("err_bad_file_type"),
        "confirm_mismatch" => Loc.T("err_confirm_mismatch"),
        "backup_failed" => Loc.T("err_backup_failed"),
        "bad_request" => Loc.T("err_invalid") + "\n" + message,
        _ => message,
    };
}
