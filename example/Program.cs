// The host: starts the game as Unity would and plays it from typed commands, one a line.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Starts the game through PlayerLoop with a scene builder that gets its vehicle type from the
// first argument (cars when there is none; an unknown name throws before the game starts), lets
// three 0.02-second frames pass, and then reads console lines until input ends or the game quits.
// Each line is split into words. Run handles the fixed commands, and any other first word is read
// as a Component.member path, which Call sets or invokes by reflection. Time only passes during
// the frames command. Errors are printed and the loop goes on.
var vehicleType = args.Length > 0 ? Enum.Parse<VehicleManager.VehicleTypes>(args[0]) : VehicleManager.VehicleTypes.cars;
PlayerLoop.Start(index => Scenes.Build(index, vehicleType));
Frames(3);

string line;
// The quit flag is checked first, so ReadLine is not called again after a command has ended the
// game, for example one that reaches Application.Quit.
while (!PlayerLoop.quit && (line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries makes repeated spaces harmless and turns a blank line into zero words,
    // which the check below skips.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        if (words.Length > 0)
            Run(words);
    }
    catch (Exception e)
    {
        // A method or property called by reflection wraps its exception in
        // TargetInvocationException, so the inner message is shown instead. A missing word shows
        // up here as IndexOutOfRangeException, and a bad number as FormatException.
        Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
    }
}

static void Frames(int count)
{
    // Each frame lasts 0.02 seconds, and the loop stops early on quit: frames 100 with a quit
    // during frame 10 runs 10 frames.
    for (int i = 0; i < count && !PlayerLoop.quit; i++)
        PlayerLoop.Frame(0.02f);
}

static Rigidbody Body()
{
    // move, velocity and collide all act on this body of the vehicle VehicleManager currently
    // holds.
    return VehicleManager.instance.currentVehicle.rigidbody;
}

static float Number(string word)
{
    // The invariant culture makes 1.5 mean one and a half whatever the machine's locale is.
    return float.Parse(word, CultureInfo.InvariantCulture);
}

static void Run(string[] words)
{
    // Argument counts are not checked, so a missing word throws, and the main loop catches and
    // prints it.
    switch (words[0])
    {
        case "frames":
            Frames(int.Parse(words[1]));
            break;
        case "key":
            Input.SetKeyDown(Enum.Parse<KeyCode>(words[1]));
            break;
        case "axis":
            Input.SetAxis(words[1], Number(words[2]));
            break;
        case "select":
            UICamera.selectedObject = GameObject.Find(words[1]);
            break;
        case "move":
            // move x z heading keeps the current height: move 10 40 90 puts the vehicle at (10, y,
            // 40) facing +x.
            Body().MovePosition(new Vector3(Number(words[1]), Body().transform.position.y, Number(words[2])));
            Body().transform.rotation = Quaternion.Euler(0, Number(words[3]), 0);
            break;
        case "velocity":
            Body().velocity = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
            break;
        case "collide":
            // Sends the vehicle's components a Collision whose gameObject is the named object,
            // e.g. collide Obstacle.
            Body().gameObject.SendMessage("OnCollisionEnter", new Collision(GameObject.Find(words[1])));
            break;
        case "show":
            Show();
            break;
        case "print":
            // print reads the last field or property on the owner that Member leaves, e.g. print
            // GameManager.currentLevel.
            Console.WriteLine(Format(Member(words[1], out object owner, out MemberInfo member) is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner)));
            break;
        default:
            Call(words);
            break;
    }
}

// Component.member[.member…]: the scene's component, then its fields and properties
static MemberInfo Member(string path, out object owner, out MemberInfo member)
{
    string[] names = path.Split('.');
    // The first name picks the first type in the game's assembly with that simple name, and
    // FindObjectOfType gives the scene's instance of it. First throws InvalidOperationException
    // for an unknown name.
    Type type = typeof(GameManager).Assembly.GetTypes().First(t => t.Name == names[0]);
    owner = UnityEngine.Object.FindObjectOfType(type);
    member = null;
    // Before each next name is looked up, the previous member's value becomes the new owner. For
    // GameManager.gameLevels.Length the owner goes from GameManager to the array, and the returned
    // member is Length.
    for (int i = 1; i < names.Length; i++)
    {
        if (member != null)
            owner = member is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        // Public and private instance members are searched. Methods are accepted so Call can
        // invoke them, and an unknown name throws MissingMemberException carrying the whole path.
        member = owner.GetType().GetMember(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m is FieldInfo || m is PropertyInfo || m is MethodInfo) ?? throw new MissingMemberException(path);
    }
    // owner is left as the object that holds this member, which is what callers read from, write
    // to or invoke on.
    return member;
}

// Converts a command word to the target type: enums by name, GameObject and Transform by scene
// object name, and anything else through Convert with the invariant culture, e.g. "3" to an int.
static object Parse(string value, Type type)
{
    if (type.IsEnum)
        return Enum.Parse(type, value);
    if (type == typeof(GameObject))
        return GameObject.Find(value);
    if (type == typeof(Transform))
        return GameObject.Find(value).transform;
    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
}

// as a button or the inspector does: call that public method, or set that field or property
static void Call(string[] words)
{
    // Everything after the path is the value list, and a field or property uses only the first
    // value.
    string[] values = words.Skip(1).ToArray();
    if (Member(words[0], out object owner, out MemberInfo member) is FieldInfo field)
    {
        field.SetValue(owner, Parse(values[0], field.FieldType));
    }
    else if (member is PropertyInfo property)
    {
        property.SetValue(owner, Parse(values[0], property.PropertyType));
    }
    else
    {
        // Takes the first public method with that name that fits the value count: at least as many
        // parameters as values, and no more required parameters than values. With one value, M(int
        // a, bool b = false) fits, and b gets its default.
        MethodInfo method = owner.GetType().GetMethods().First(m => m.Name == member.Name
            && m.GetParameters().Length >= values.Length && m.GetParameters().Count(p => !p.HasDefaultValue) <= values.Length);
        object result = method.Invoke(owner, method.GetParameters()
            .Select((p, i) => i < values.Length ? Parse(values[i], p.ParameterType) : p.DefaultValue).ToArray());
        if (method.ReturnType != typeof(void))
            Console.WriteLine(Format(result));
    }
}

static string Format(object value)
{
    // Lists and arrays print as [a, b], recursively. Strings and components, which include the
    // Transform enumerated by Show, are printed whole instead. Null prints as null.
    if (value is IEnumerable list && !(value is string) && !(value is Component))
        return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
    return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
}

static string Where(Transform t)
{
    // Compass angle of forward in the x-z plane, 0 toward +z and 90 toward +x. Adding 360 and
    // taking the remainder maps Atan2's -180..180 to 0..360: forward (-1, 0, 0) gives -90, shown
    // as 270.
    double heading = Math.Atan2(t.forward.x, t.forward.z) * 180 / Math.PI;
    return string.Format(CultureInfo.InvariantCulture, "x {0:F1} z {1:F1} heading {2:F0}", t.position.x, t.position.z, (heading + 360) % 360);
}

// what a player would see: the open panels with their visible widgets, the vehicle, and this level's places
static void Show()
{
    // The GUI root's direct children are the panels, and only active ones are listed.
    foreach (Transform panel in GUIController.instance.transform)
    {
        if (panel.gameObject.activeSelf)
        {
            Console.WriteLine("[" + panel.name + "]");
            Widgets(panel, "");
        }
    }
    BaseVehicle vehicle = VehicleManager.instance.currentVehicle;
    if (vehicle != null)
        Console.WriteLine("vehicle: " + Where(vehicle.transform));
    // The current level's places are found by the child names Scenes gives them: SpawnPoint,
    // Checkpoints and ParkingArea.
    if (GameManager.instance.inGame)
    {
        Transform level = GameManager.instance.gameLevels[GameManager.instance.currentLevel].transform;
        Console.WriteLine("spawn point: " + Where(level.Find("SpawnPoint")));
        foreach (Transform checkpoint in level.Find("Checkpoints"))
            Console.WriteLine(checkpoint.name + ": " + Where(checkpoint));
        Transform parking = level.Find("ParkingArea");
        Console.WriteLine("parking area: " + Where(parking) + (parking.gameObject.activeSelf ? "" : " (closed)"));
    }
}

static void Widgets(Transform parent, string prefix)
{
    // Walks the tree depth-first and skips inactive subtrees. An enabled label prints its text, an
    // enabled sprite prints *, and a bare leaf without scripts prints its name.
    foreach (Transform child in parent)
    {
        if (!child.gameObject.activeSelf)
            continue;
        string name = prefix + child.name;
        UILabel label = child.GetComponent<UILabel>();
        UISprite sprite = child.GetComponent<UISprite>();
        if (label != null && label.enabled)
            Console.WriteLine("  " + name + ": " + label.text);
        else if (sprite != null && sprite.enabled)
            Console.WriteLine("  " + name + " *");
        else if (child.childCount == 0 && child.name != "Content" && child.GetComponent<MonoBehaviour>() == null)
            Console.WriteLine("  " + name);
        // Content holders add nothing to the path, so a widget under Content/bigLevelHolder is
        // shown as bigLevelHolder/bigLevel.
        Widgets(child, child.name == "Content" ? prefix : name + "/");
    }
}
