// Stand-in for Prime31's Json (handing on to System.Text.Json) and EtceteraAndroid's local
// notifications, which are kept in a list with the ids handed out.
using System;
using System.Collections;
using System.Collections.Generic;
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
	public class Notification
	{
		public int id;
		public DateTime due;
		public string title, subtitle, tickerText, extraData;
	}

	public static readonly List<Notification> Scheduled = new List<Notification>();
	static int nextId = 1;

	public static void checkForNotifications() { }

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode = -1)
	{
		int id = requestCode >= 0 ? requestCode : nextId++;
		Scheduled.Add(new Notification { id = id, due = DateTime.Now.AddSeconds(secondsFromNow), title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData });
		return id;
	}

	public static void cancelNotification(int notificationId) { Scheduled.RemoveAll(n => n.id == notificationId); }
	public static void cancelAllNotifications() { Scheduled.Clear(); }
}
