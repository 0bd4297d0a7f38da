/*
 * Exercises the framework's parts directly inside the test process. These are the HTTP server
 * routing to annotated controllers, the SQLite helper, the JSON HashMap, the INI reader and
 * writer, the path helpers and CSV conversion. EchoController is the routed controller that the
 * HTTP test calls, and it is found by scanning the test assembly. Each file-based test works in
 * its own new folder under the temp path, so the tests share no files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Config;
using BradeNex.Framework.Data;
using BradeNex.Framework.Http;
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using Xunit;

namespace Dalreza.Tests
{
    /// <summary>
    /// Served under /echo. The HTTP test reaches its actions with the path in any letter case.
    /// </summary>
    [RestController("/echo")]
    public class EchoController : HttpServletBase
    {
        [RequestMapping("/params")]
        public void Params()
        {
            // Each value falls back to its default when the parameter is missing or unreadable, so
            // count=x comes back as -1.
            Ok("name", Para("name", "none"));
            Ok("count", ParaInt("count", -1));
            Ok("ratio", ParaFloat("ratio", -1));
            Ok("flag", ParaBool("flag", false));
        }

        [RequestMapping("/fail")]
        public void Fail()
        {
            // The test expects the answer to hold only ok false and the error, so this earlier Ok
            // field must not reach the output.
            Ok("ignored", 1);
            Err("broken");
        }
    }

    public class FrameworkTests
    {
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dalreza-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void HttpServerRoutesParametersAndAnswersJsonFilesOr404()
        {
            string webRoot = TempDir();
            File.WriteAllText(Path.Combine(webRoot, "page.html"), "<p>hello</p>");
            string prefix = "http://127.0.0.1:" + Workstation.FreePort() + "/";
            // The server takes its listening prefixes, the assembly to search for controllers and
            // the folder for static files.
            new HttpServer().Start(new List<string> { prefix }, Assembly.GetExecutingAssembly(), webRoot);

            using (HttpClient client = new HttpClient())
            {
                // The name is the UTF-8 percent-encoding of the string checked below, and flag=1
                // must read as true.
                HttpResponseMessage answer = client.GetAsync(prefix + "ECHO/Params?name=%E6%A0%87%E7%AD%BE&count=3&ratio=1.5&flag=1").Result;
                Assert.Equal("*", string.Join(",", answer.Headers.GetValues("Access-Control-Allow-Origin")));
                JsonElement json = JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
                Assert.True(json.GetProperty("ok").GetBoolean());
                Assert.Equal("标签", json.GetProperty("name").GetString());
                Assert.Equal(3, json.GetProperty("count").GetInt32());
                Assert.Equal(1.5, json.GetProperty("ratio").GetDouble());
                Assert.True(json.GetProperty("flag").GetBoolean());

                // A form body is read like the query string, and count=x, which cannot be parsed,
                // gives the default.
                string form = client.PostAsync(prefix + "echo/params", new FormUrlEncodedContent(new Dictionary<string, string> { { "name", "form" }, { "count", "x" } })).Result.Content.ReadAsStringAsync().Result;
                json = JsonDocument.Parse(form).RootElement;
                Assert.Equal("form", json.GetProperty("name").GetString());
                Assert.Equal(-1, json.GetProperty("count").GetInt32());

                string body = client.PostAsync(prefix + "echo/params", new StringContent("{\"name\":\"json\",\"count\":7,\"flag\":true}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                json = JsonDocument.Parse(body).RootElement;
                Assert.Equal("json", json.GetProperty("name").GetString());
                Assert.Equal(7, json.GetProperty("count").GetInt32());
                Assert.True(json.GetProperty("flag").GetBoolean());

                Assert.Equal("{\"ok\":false,\"error\":\"broken\"}", client.GetStringAsync(prefix + "echo/fail").Result);

                HttpRequestMessage preflight = new HttpRequestMessage(HttpMethod.Options, prefix + "echo/params");
                preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
                HttpResponseMessage options = client.SendAsync(preflight).Result;
                Assert.Equal("content-type", string.Join(",", options.Headers.GetValues("Access-Control-Allow-Headers")));

                Assert.Equal("<p>hello</p>", client.GetStringAsync(prefix + "page.html").Result);
                // A missing file and an action the controller does not have both answer 404.
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(prefix + "missing.html").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(prefix + "echo/unknown").Result.StatusCode);
            }
        }

        [Fact]
        public void UtilSqliteSeesInsertIdInALaterCall()
        {
            // The sub folder does not exist yet, so the first Execute is expected to create the
            // database there.
            string db = Path.Combine(TempDir(), "sub", "t.db");
            UtilSqlite.Execute(db, "CREATE TABLE t(id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT)");
            UtilSqlite.Execute(db, "INSERT INTO t(name) VALUES ('a')");
            // Execute returns the count of affected rows. The quote in the parameter value is
            // stored as it is.
            Assert.Equal(1, UtilSqlite.Execute(db, "INSERT INTO t(name) VALUES (@name)", new SqlParameters { { "name", "b'c" } }));
            // Run as a call of its own, last_insert_rowid is still expected to give 2, the id of
            // the insert before it.
            long id = UtilSqlite.getInt(db, "SELECT last_insert_rowid() FROM t", new SqlParameters());
            Assert.Equal(2, id);
            Assert.Equal("b'c", UtilSqlite.getString(db, "SELECT name FROM t WHERE id = @id", new SqlParameters { { "id", id } }));
            Assert.Null(UtilSqlite.getString(db, "SELECT name FROM t WHERE id = 99", new SqlParameters()));
            DataTable dt = UtilSqlite.GetDataTable(db, "SELECT id, name FROM t ORDER BY id");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("a", (string)dt.Rows[0]["name"]);
        }

        [Fact]
        public void HashMapReadsNestedJsonNumbersAndMissingKeys()
        {
            HashMap map = UtilJson.DeserializeToHashMap("{\"Page\":{\"width\":50,\"rows\":\"2\"},\"point\":300,\"ratio\":1.5,\"flag\":true,\"name\":\"x\",\"none\":null}");
            // Keys match in any case, and a nested object comes back as its JSON text.
            Assert.Equal("{\"width\":50,\"rows\":\"2\"}", map.GetString("page"));
            HashMap page = UtilJson.DeserializeToHashMap(map.GetString("PAGE"));
            Assert.Equal(50f, page.GetFloat("width"));
            // A number stored as a string still parses, so "2" gives 2.
            Assert.Equal(2, page.GetInt("rows", 0));
            Assert.Equal("300", map.GetString("point"));
            // 1.5 read as an int gives 1, and the number 300 reads back as the string "300".
            Assert.Equal(1, map.GetInt("ratio", 0));
            Assert.True(map.GetBool("flag"));
            Assert.Equal("x", map.GetString("name"));
            Assert.Null(map.GetString("missing"));
            // A JSON null counts as missing and gives the default.
            Assert.Equal("d", map.GetString("none", "d"));
            Assert.Equal(9, map.GetInt("name", 9));
            // Blank input gives an empty map or list, but malformed JSON throws JsonException.
            Assert.Empty(UtilJson.DeserializeToHashMap(" "));
            Assert.Empty(UtilJson.DeserializeToHashMaps(""));
            Assert.ThrowsAny<JsonException>(() => UtilJson.DeserializeToHashMap("{bad"));
        }

        [Fact]
        public void IniFileKeepsLinesRewritesAndAddsKeys()
        {
            string file = Path.Combine(TempDir(), "config", "config.ini");
            // Opening a file that does not exist gives an empty INI with no keys, and getValue
            // returns an empty string.
            IniFile ini = new IniFile(file);
            Assert.False(ini.ExistKey("debug"));
            Assert.Equal("", ini.getValue("debug"));
            ini.addInIResItem(new IniResItem { key = "debug", value = "false" });
            // The config folder was never created, so Save is expected to create it.
            ini.Save();
            File.AppendAllText(file, "# comment\nprefix=http://127.0.0.1:1/\n");

            ini = new IniFile(file);
            Assert.Equal("http://127.0.0.1:1/", ini.getValue("prefix", "x"));
            // An existing key is rewritten in place, the comment line is kept, and a new key is
            // added at the end.
            ini.setValue("debug", "true");
            ini.setValue("new_key", "v");
            ini.Save();
            Assert.Equal(new[] { "debug=true", "# comment", "prefix=http://127.0.0.1:1/", "new_key=v" }, File.ReadAllLines(file));
        }

        [Fact]
        public void UtilFileCombineJoinsWithOneSeparator()
        {
            char s = Path.DirectorySeparatorChar;
            // Backslashes become the platform separator. The joint keeps a single separator when
            // the extra one is on either part, and one is added when neither part has it.
            Assert.Equal("app" + s + "config" + s + "printer.ini", UtilFile.Combine("app" + s, "\\config\\printer.ini"));
            Assert.Equal(s + "app" + s + "data" + s + "PrintWorker.db", UtilFile.Combine(s + "app", "data\\PrintWorker.db"));
            // The query string is dropped, and dots in folder names are not taken as the
            // extension.
            Assert.Equal(".png", UtilFile.GetExtName("http://host/a/b.c/img.png?v=1.2"));
            Assert.Equal("img", UtilFile.GetPreName("dir\\img.png"));
        }

        [Fact]
        public void UtilDataTableCsvRoundTripWritesCopies()
        {
            string dir = TempDir();
            string csv = Path.Combine(dir, "in.csv");
            // The first name is quoted because it holds a comma and doubled quotes. The codes keep
            // their leading zeros as text.
            File.WriteAllText(csv, "code,name\r\n001,\"a, \"\"b\"\"\"\r\n002,c\r\n");
            DataTable dt = UtilDataTable.CsvToDataTable(csv);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("a, \"b\"", dt.Rows[0]["name"]);

            string output = Path.Combine(dir, "out.csv");
            // With 2 copies each row is written twice in a row, so the codes read back as 001,
            // 001, 002, 002.
            UtilDataTable.DataTableToCsv(dt, output, 2);
            DataTable back = UtilDataTable.CsvToDataTable(output);
            Assert.Equal(4, back.Rows.Count);
            Assert.Equal("a, \"b\"", back.Rows[1]["name"]);
            Assert.Equal("002", back.Rows[3]["code"]);
        }
    }
}
