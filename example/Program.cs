using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using SODA;

/// <summary>
/// Plays Unity's part: builds the first scene, runs frames, builds each scene that LoadLevel names,
/// and takes the player's input as typed lines:
///   click NAME          a click on the active button of that name (its onClick)
///   call TYPE.METHOD [ARGS]  a call of a public handler of the game's own class TYPE (its result is printed)
///   drag ROW COL ROW2 COL2  a drag on the board from a cell to its neighbour
///   escape              the Escape key
///   wait SECONDS        simulated time passes
///   screen              prints what the screen shows
///   quit                ends the program
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.OutputEncoding = Encoding.UTF8;
		// The game's server stand-in; http_proxy points the game's requests at it.
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
		using (new GameServer(string.IsNullOrEmpty(port) ? 4000 : int.Parse(port), string.IsNullOrEmpty(data) ? "server.json" : data))
			return Run();
	}

	static int Run()
	{
		Boot();
		Engine.Run(1f);
		Console.WriteLine(Screen());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try
			{
				if (line == "quit") break;
				string result = Command(line);
				if (result != null) Console.WriteLine(result);
			}
			catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
		}
		return 0;
	}

	/// <summary>Starts the engine on the first scene.</summary>
	public static void Boot()
	{
		Engine.Reset();
		Engine.Scenes = Scenes.Names.ToList();
		Engine.SceneBuilder = Scenes.Build;
		Engine.BuildScene(Scenes.Names[0]);
	}

	/// <summary>Runs one typed command, then a little simulated time; returns what to print.</summary>
	public static string Command(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "screen":
				return Screen();
			case "wait":
				Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
				return null;
			case "click":
				Button button = Find<Button>(parts[1]);
				if (button == null) return "No active button " + parts[1];
				button.Click();
				break;
			case "call":
				string result = Describe(Call(parts[1], parts.Skip(2).ToArray()));
				Engine.Run(1f);
				return result;
			case "drag":
				int[] cells = parts.Skip(1).Select(int.Parse).ToArray();
				Drag(cells[0], cells[1], cells[2], cells[3]);
				break;
			case "escape":
				Input.PressKey(KeyCode.Escape);
				Engine.Step();
				Input.ReleaseKey(KeyCode.Escape);
				break;
			default:
				return "Unknown command " + parts[0];
		}
		Engine.Run(1f);
		return null;
	}

	/// <summary>A press at the centre of a board cell, a move onto the neighbour's centre on a later frame, and a release.</summary>
	public static void Drag(int row, int col, int row2, int col2)
	{
		Input.mousePosition = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.mousePosition = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col2, row2));
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	static T Find<T>(string name) where T : Component
	{
		return Engine.Live().Where(g => g.activeInHierarchy && g.name == name)
			.Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);
	}

	/// <summary>Calls TYPE.METHOD on the active component of that type, with the arguments converted to the parameters' types
	/// (a number, a string, or the name of an object whose component of that type is passed). TYPE is one of the game's
	/// own classes (src/): not the engine's, the framework's, nor the stand-ins built beside them (Analytics, GoogleMobileAds).</summary>
	static object Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
		Type type = typeof(DBHandler).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName
			&& t.Namespace != "Analytics" && (t.Namespace == null || !t.Namespace.StartsWith("GoogleMobileAds")));
		if (type == null) throw new ArgumentException("No class " + typeName + " of the game");
		Component comp = Engine.Live().Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).LastOrDefault(c => c != null);
		object instance = comp;
		MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
		if (m == null) throw new ArgumentException("No public " + method + " on " + typeName);
		if (!m.IsStatic && comp == null)
		{
			PropertyInfo inst = type.GetProperty("instance", BindingFlags.Public | BindingFlags.Static);
			FieldInfo instField = type.GetField("instance", BindingFlags.Public | BindingFlags.Static);
			instance = inst != null ? inst.GetValue(null) : instField != null ? instField.GetValue(null) : null;
			if (instance == null) throw new ArgumentException("No active " + typeName);
		}
		ParameterInfo[] ps = m.GetParameters();
		object[] values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			Type p = ps[i].ParameterType;
			if (typeof(UnityEngine.Object).IsAssignableFrom(p))
			{
				GameObject go = Engine.Live().LastOrDefault(g => g.activeInHierarchy && g.name == args[i]);
				values[i] = p == typeof(GameObject) ? (object)go : go == null ? null : go.GetComponent(p);
			}
			else values[i] = Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
		}
		object ret = m.Invoke(m.IsStatic ? null : instance, values);
		return m.ReturnType == typeof(void) ? null : new[] { ret };
	}

	/// <summary>A returned value as text: a plain value as it is, a collection by its items, an object by its public fields.</summary>
	static string Describe(object boxed)
	{
		return boxed == null ? null : "= " + Text(((object[])boxed)[0]);
	}

	static string Text(object v)
	{
		if (v == null) return "null";
		if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v.ToString();
		if (v is System.Collections.IDictionary d)
			return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Text(d[k]))) + "}";
		if (v is System.Collections.IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]";
		return string.Join(", ", v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Text(f.GetValue(v))));
	}

	const int LongList = 8;

	/// <summary>The board by cell, top row first: the element's tag without "elem" (1..7, 1_4H, _5 ...), "." for none,
	/// "#" off the board, and after "+" the first letters of the other layers there (c coc, i ice, j jam, b bear ...).</summary>
	static void Board(TileMap map, int depth, StringBuilder sb)
	{
		string pad = new string(' ', depth * 2);
		sb.AppendLine(pad + map.gameObject.name + " " + map.MapSize.x + "x" + map.MapSize.y + ", moves left " + LevelDataMapUtil.instance.m_nCurMoves
			+ ", score " + LevelDataMapUtil.instance.m_nTotalScore);
		if (map.m_bShowTipInfoFlag && map.m_tileMatch3Src != null && map.m_tileMatch3Des != null)
			sb.AppendLine(pad + "  hint: " + map.m_tileMatch3Src.m_nRow + " " + map.m_tileMatch3Src.m_nCol + " " + map.m_tileMatch3Des.m_nRow + " " + map.m_tileMatch3Des.m_nCol);
		int w = (int)map.MapSize.x, h = (int)map.MapSize.y;
		for (int r = h - 1; r >= 0; r--)
		{
			StringBuilder row = new StringBuilder(pad + "  " + r + " |");
			for (int c = 0; c < w; c++)
			{
				int key = w * r + c;
				string cell = map.m_dictTileLayers.ContainsKey("meta") && map.m_dictTileLayers["meta"].Tiles[key] != null ? "#" : ".";
				Tile elem = map.m_dictTileLayers["elem"].Tiles[key];
				if (elem != null) cell = elem.m_strTag.StartsWith("elem") ? elem.m_strTag.Substring(4) : elem.m_strTag;
				string marks = "";
				foreach (KeyValuePair<string, TileLayer> layer in map.m_dictTileLayers)
					if (layer.Key != "elem" && layer.Key != "dir" && layer.Key != "meta" && layer.Value.Tiles[key] != null
						&& (!layer.Key.StartsWith("guide") || layer.Value.Tiles[key].gameObject.activeSelf))
						marks += layer.Key[0];
				row.Append(" " + (cell + (marks.Length > 0 ? "+" + marks : "")).PadRight(5));
			}
			sb.AppendLine(row.ToString().TrimEnd());
		}
		sb.AppendLine(pad + "     " + string.Join("", Enumerable.Range(0, w).Select(c => " " + c.ToString().PadRight(5))).TrimEnd());
	}

	/// <summary>The active objects of the scene with their texts.</summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("[" + Engine.CurrentScene + "]");
		foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy))
			Print(root, 0, sb);
		return sb.ToString().TrimEnd();
	}

	static void Print(GameObject go, int depth, StringBuilder sb)
	{
		// Objects with nothing to see or press under them (effects, cameras, services) are left out.
		if (go.hideFlags == HideFlags.HideInHierarchy || go.GetComponentsInChildren<Graphic>().Length == 0 && go.GetComponentsInChildren<TileMap>().Length == 0) return;
		TileMap map = go.GetComponent<TileMap>();
		if (map != null) { Board(map, depth, sb); return; }
		StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
		Text text = go.GetComponent<Text>();
		if (text != null && text.enabled) line.Append(" \"" + text.text + "\"");
		Button button = go.GetComponent<Button>();
		if (button != null) line.Append(button.interactable && button.enabled ? " [button]" : " [button, disabled]");
		Image image = go.GetComponent<Image>();
		if (image != null && image.overrideSprite != null) line.Append(" <" + image.overrideSprite.name + ">");
		sb.AppendLine(line.ToString());
		// A long list (the map's levels) shows its first items and counts the rest.
		List<Transform> children = go.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
		bool bLong = children.Count > 2 * LongList;
		foreach (Transform child in bLong ? children.Take(LongList) : children)
			Print(child.gameObject, depth + 1, sb);
		if (bLong) sb.AppendLine(new string(' ', depth * 2 + 2) + "... " + (children.Count - LongList) + " more");
	}
}
