// Stand-in for the phone app, which holds the keys and serves port 8080; it is not the phone.
// It pairs with the program as the phone does after scanning the QR code, answers /ping and
// /getUsers from users.json, and encrypts and decrypts files. The .yk format and its encryption
// (System.Security.Cryptography.Aes under a key kept in phone.key) are this stand-in's own
// scheme, not the phone's.
//
// Run it from this folder: dotnet run -- [own address] [PC address]   (both default to localhost)
using System.IO.Compression;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

string ownAddress = args.Length > 0 ? args[0] : "localhost";
string pcAddress = args.Length > 1 ? args[1] : "localhost";
string usersPath = Path.GetFullPath("users.json");
string keyPath = Path.GetFullPath("phone.key");
if (!File.Exists(keyPath))
    File.WriteAllBytes(keyPath, RandomNumberGenerator.GetBytes(32));
byte[] key = File.ReadAllBytes(keyPath);
var pc = new HttpClient { BaseAddress = new Uri($"http://{pcAddress}:8888/") };

JsonObject readUsers() => JsonNode.Parse(File.ReadAllText(usersPath)).AsObject();

var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://{ownAddress}:8080");
var app = builder.Build();

app.MapGet("/ping", () => Results.Ok());

app.MapGet("/getUsers", () =>
    Results.Text(new JsonObject { ["getUsers"] = readUsers()["getUsers"].DeepClone() }.ToJsonString(), "application/json"));

// Each file becomes "<file name>.yk": the recipients, then the file encrypted for them.
app.MapPost("/encryptFile/", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    byte[] recipients = Encoding.UTF8.GetBytes(form["emails"].ToString());
    return await zipped(form.Files, file => file.FileName + ".yk", plain =>
    {
        using var aes = Aes.Create();
        aes.Key = key;
        var yk = new MemoryStream();
        yk.Write(BitConverter.GetBytes(recipients.Length));
        yk.Write(recipients);
        yk.Write(aes.IV);
        yk.Write(aes.EncryptCbc(plain, aes.IV));
        return yk.ToArray();
    });
});

// Answers 400 when any file was encrypted for others than this phone's owner.
app.MapPost("/decryptFile/", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string ownEmail = readUsers()["email"].ToString();
    try
    {
        return await zipped(form.Files, file => Path.GetFileNameWithoutExtension(file.FileName), yk =>
        {
            int length = BitConverter.ToInt32(yk, 0);
            string recipients = Encoding.UTF8.GetString(yk, 4, length);
            if (!recipients.Split(';', StringSplitOptions.RemoveEmptyEntries).Contains(ownEmail, StringComparer.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(recipients);
            using var aes = Aes.Create();
            aes.Key = key;
            return aes.DecryptCbc(yk.AsSpan(4 + length + 16), yk.AsSpan(4 + length, 16));
        });
    }
    catch (UnauthorizedAccessException)
    {
        return Results.BadRequest();
    }
});

static async Task<IResult> zipped(IFormFileCollection files, Func<IFormFile, string> name, Func<byte[], byte[]> transform)
{
    var zip = new MemoryStream();
    using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
    {
        foreach (var file in files)
        {
            var content = new MemoryStream();
            await file.CopyToAsync(content);
            using var entry = archive.CreateEntry(name(file)).Open();
            entry.Write(transform(content.ToArray()));
        }
    }
    return Results.File(zip.ToArray(), "application/zip");
}

// A changed users.json tells the program to reload its associates.
var watcher = new FileSystemWatcher(Path.GetDirectoryName(usersPath), Path.GetFileName(usersPath));
FileSystemEventHandler usersChanged = (sender, e) =>
    pc.PostAsync("updateAssociates", new StringContent("{}")).ContinueWith(t => Console.WriteLine(
        t.IsCompletedSuccessfully ? "Associates changed: told the PC." : "Associates changed: the PC did not answer."));
watcher.Changed += usersChanged;
watcher.Created += usersChanged;
watcher.Renamed += (sender, e) => usersChanged(sender, e);
watcher.EnableRaisingEvents = true;

await app.StartAsync();

// What the phone does after scanning the QR code: tell the PC its address, until the PC answers.
string myInformation = new JsonObject { ["ip"] = ownAddress, ["mobileDeviceName"] = "Phone stand-in" }.ToJsonString();
while (true)
{
    try
    {
        var response = await pc.PostAsync("myInformation", new StringContent(myInformation, Encoding.UTF8, "application/json"));
        if (response.IsSuccessStatusCode)
            break;
    }
    catch (HttpRequestException)
    {
    }
    await Task.Delay(2000);
}
Console.WriteLine($"Paired with the PC at {pcAddress}.");
await app.WaitForShutdownAsync();
