// Stand-in for Prime31's Json (handing on to System.Text.Json) and EtceteraAndroid's local
// notifications: no device shows them, so each one scheduled or cancelled goes to standard error.
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Prime31
{
	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string encode(object obj) { return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options); }

		// Objects become Dictionary<string, object>, arrays List<object>, whole numbers long and
		// other numbers double, as the save code reads them.
		public static object decode(string json)
		{
			try { return Convert(JsonNode.Parse(json)); }
			catch (JsonException) { return null; }
		}

		static object Convert(JsonNode node)
		{
			switch (node)
			{
				case null: return null;
				case JsonObject o: return o.ToDictionary(p => p.Key, p => Convert(p.Value));
				case JsonArray a: return a.Select(Convert).ToList();
				default:
					JsonElement e = node.GetValue<JsonElement>();
					switch (e.ValueKind)
					{
						case JsonValueKind.String: return e.GetString();
						case JsonValueKind.True: return true;
						case JsonValueKind.False: return false;
						case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
						default: return null;
					}
			}
		}
	}
}

public static class EtceteraAndroid
{
	static int nextId = 1;

	public static void checkForNotifications() { }

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode = -1)
	{
		int id = requestCode >= 0 ? requestCode : nextId++;
		Console.Error.WriteLine("reminder " + id + ": in " + secondsFromNow + " s: " + title + " / " + subtitle);
		return id;
	}

	public static void cancelNotification(int notificationId) { Console.Error.WriteLine("reminder " + notificationId + " cancelled"); }
	public static void cancelAllNotifications() { Console.Error.WriteLine("reminders: all cancelled"); }
}
