// The desktop views' part, played on the console: it shows the current screen (its view model's
// properties and commands) and lets a user drive it with typed commands.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Host
{
    /// <summary>
    /// Every command works by reflection on launcher.Current, and paths and row indices are
    /// resolved from that screen at the moment each command runs.
    /// </summary>
    public class ScreenConsole(Launcher launcher, TextWriter output)
    {
        public const string Help = "show | list P | set P value | pick P ListP i | choose P ListP i j.. | run C [arg] | row ListP i C [arg] | call M [args] | ring number | back | wait ms | quit   (P may be a path such as MenuItemsSource[2].SubItems; arg: text, @P for a row such as @ItemsSource[2].Cities[1], or @P1 @P2.. for an argument made of rows)";

        /// <summary>
        /// This is read again on every access, so once a command has navigated, later steps see the
        /// new top screen.
        /// </summary>
        private object Screen => launcher.Current;

        /// <summary>
        /// Runs one typed command; false when the user quits.
        /// </summary>
        public async Task<bool> Execute(string line)
        {
            // A null line at the end of input counts as quit. A line splits into the command and
            // the rest, e.g. "set Name John Smith" gives "set" and "Name John Smith".
            var words = (line ?? "quit").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing and prints no screen name.
            if (words.Length == 0) return true;
            var rest = words.Length > 1 ? words[1] : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "quit": case "exit": return false;
                    case "show": Show(); break;
                    case "help": output.WriteLine(Help); break;
                    case "list": List(Value(Screen, rest)); break;
                    case "set": { var (p, v) = Split(rest); SetValue(Screen, p, v); break; }
                    case "pick":
                    {
                        var a = rest.Split(' ');
                        // For example, "pick SelectedCity Cities 2" sets SelectedCity to the third
                        // row of Cities. Missing words throw and are reported by the catch below.
                        SetObject(Screen, a[0], Item(Value(Screen, a[1]), int.Parse(a[2])));
                        break;
                    }
                    case "choose":
                    {
                        // A list box with several rows picked sets its selection list.
                        var a = rest.Split(' ');
                        var (o, n) = Owner(Screen, a[0]);
                        var property = o.GetType().GetProperty(n) ?? throw new InvalidOperationException($"no property {n}");
                        // For example, "choose SelectedCities Cities 0 3" builds a selection of
                        // rows 0 and 3. The list path is resolved again for each index.
                        property.SetValue(o, Selection(property.PropertyType, a.Skip(2).Select(index => Item(Value(Screen, a[1]), int.Parse(index)))));
                        break;
                    }
                    case "run": { var (c, arg) = Split(rest); await Run(Screen, c, arg); break; }
                    case "row":
                    {
                        // Splitting into at most four pieces keeps an argument such as "@P1 @P2"
                        // whole.
                        var a = rest.Split(' ', 4);
                        await Run(Item(Value(Screen, a[0]), int.Parse(a[1])), a[2], a.Length > 3 ? a[3] : null);
                        break;
                    }
                    case "call": { var (m, args) = Split(rest); await Call(Screen, m, args); break; }
                    // The SIP line rings with a call from the number, as the exchange would put it through.
                    case "ring": launcher.Phone.SimulateIncomingCall(rest); break;
                    // Closing the last screen empties the stack, and Launcher's StackChanged
                    // handler then closes the app, so Closed ends the loop.
                    case "back": await launcher.Navigation.Close((IMvxViewModel)Screen); break;
                    case "wait": await Task.Delay(int.Parse(rest)); break;
                    default: output.WriteLine(Help); break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is printed and the loop goes on. A TargetInvocationException from
                // reflection is unwrapped so the invoked member's own message shows.
                output.WriteLine($"[error] {(ex is TargetInvocationException t ? t.InnerException : ex).Message}");
            }
            // The current screen's name is printed after every command, including failed ones.
            output.WriteLine($"== {Screen?.GetType().Name ?? "(no screen)"}");
            return !launcher.Closed;
        }

        public void Show()
        {
            var screen = Screen;
            if (screen == null) { output.WriteLine("(no screen)"); return; }
            output.WriteLine($"== {screen.GetType().Name}");
            // Values are read through Safe, so a throwing getter shows as its exception name and
            // does not stop the listing.
            foreach (var p in Properties(screen).Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                output.WriteLine($"  {p.Name} = {Format(Safe(p, screen))}");
            output.WriteLine("  commands: " + string.Join(", ", Properties(screen).Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name)));
        }

        private void List(object list)
        {
            var i = 0;
            // A null or non-enumerable value lists nothing and prints "(0 items)".
            foreach (var item in list as IEnumerable ?? Array.Empty<object>())
                output.WriteLine($"  [{i++}] {Describe(item)}");
            output.WriteLine($"  ({i} items)");
        }

        private async Task Run(object target, string name, string arg)
        {
            // The cast throws if the property is not an ICommand.
            var command = (ICommand)Value(target, name) ?? throw new InvalidOperationException($"{name} is null");
            // The parameter type is the command's first generic argument, e.g. "5" becomes 5 for
            // an MvxCommand<int>. A non-generic command receives the text as a string.
            var parameter = Argument(command.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(string), arg);
            // A synchronous command runs to its end right here; an async one goes through
            // UntilDoneOrShown.
            if (command is not MvxAsyncCommandBase asyncCommand)
            {
                command.Execute(parameter);
                return;
            }
            await UntilDoneOrShown(() => asyncCommand.ExecuteAsync(parameter));
        }

        private async Task Call(object target, string name, string args)
        {
            var values = string.IsNullOrEmpty(args) ? Array.Empty<string>() : args.Split(' ');
            // Takes the first public method with this name and parameter count. With no match,
            // First throws and the error is printed. Each argument is one space-separated word.
            var method = target.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Length == values.Length);
            // A method that returns something other than a Task counts as finished at once.
            await UntilDoneOrShown(() => method.Invoke(target, method.GetParameters().Select((p, i) => Argument(p.ParameterType, values[i])).ToArray()) as Task ?? Task.CompletedTask);
        }

        /// <summary>
        /// Waits for the work, or only until it shows a new screen: work that waits for a screen's result
        /// leaves the user on that screen.
        /// </summary>
        private async Task UntilDoneOrShown(Func<Task> start)
        {
            // Running continuations asynchronously stops TrySetResult inside the StackChanged
            // handler from running the awaiting code inline during navigation.
            var shown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Screens held in this list do not count as newly shown, so going back to one of them
            // does not end the wait.
            var before = launcher.Navigation.Stack;
            EventHandler changed = (s, e) =>
            {
                if (launcher.Current is { } top && !before.Contains(top))
                    shown.TrySetResult();
            };
            // Attached before the work starts, so a screen shown synchronously inside start is
            // still caught.
            launcher.Navigation.StackChanged += changed;
            try
            {
                var running = start();
                // Work that only shows the screen ends right after; work waiting for its result goes on.
                if (await Task.WhenAny(running, shown.Task) != running)
                    await Task.WhenAny(running, Task.Delay(100));
                // When the work finished, awaiting it rethrows its exception to Execute. Otherwise
                // it keeps running, e.g. a command waiting for a picker's result, and the user is
                // left on the picker.
                if (running.IsCompleted)
                    await running;
            }
            finally
            {
                // Detached so that stack changes from later commands do not reach this handler.
                launcher.Navigation.StackChanged -= changed;
            }
        }

        private object Argument(Type type, string text)
        {
            // No argument text means a null parameter, as in "run Save".
            if (text == null) return null;
            if (text.StartsWith("@"))
            {
                var rows = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(path => Value(Screen, path.TrimStart('@'))).ToArray();
                // Each "@" word is a path from the current screen. A single path passes the row
                // itself; several are combined by Compose into the parameter type.
                return rows.Length == 1 ? rows[0] : Compose(type, rows);
            }
            // Any other text is converted to the parameter type.
            return Convert(type, text);
        }

        /// <summary>
        /// An argument made of several rows, as a view hands it over: through the constructor taking them
        /// (a KeyValuePair of row and cell), or else into the public fields and properties in order (the
        /// start and destination cells of a DragAndDropData).
        /// </summary>
        private static object Compose(Type type, object[] rows)
        {
            // A constructor with as many parameters as rows takes precedence, and the rows are
            // passed in the order typed.
            var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == rows.Length);
            if (constructor != null) return constructor.Invoke(rows);
            var composed = Activator.CreateInstance(type);
            // Fields come before writable properties, in the order reflection returns them, and
            // the i-th row goes into the i-th member; the type needs a parameterless constructor.
            var members = type.GetFields().Cast<MemberInfo>().Concat(type.GetProperties().Where(p => p.CanWrite)).ToList();
            for (var i = 0; i < rows.Length; i++)
                if (members[i] is FieldInfo field) field.SetValue(composed, rows[i]); else ((PropertyInfo)members[i]).SetValue(composed, rows[i]);
            return composed;
        }

        /// <summary>
        /// A selection list of the property's type holding the rows: a List for an interface, otherwise built
        /// as the code builds it, from the rows and the code's shared instances (new CityCollection(cities,
        /// CityComparer.Instance)), or else empty and filled row by row.
        /// </summary>
        private static object Selection(Type type, IEnumerable<object> rows)
        {
            // The element type comes from the IEnumerable<T> the type implements or is, e.g. City
            // for IList<City>.
            var element = type.GetInterfaces().Append(type).First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            var chosen = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var row in rows)
                chosen.Add(row);
            // A property typed as an interface such as IEnumerable<City> takes the List directly.
            if (type.IsInstanceOfType(chosen)) return chosen;
            foreach (var constructor in type.GetConstructors().Where(c => c.GetParameters().FirstOrDefault()?.ParameterType.IsInstanceOfType(chosen) == true))
            {
                // Each parameter after the first is filled by scanning the selection type's own
                // assembly for an assignable type with a non-null public static Instance. The
                // first constructor whose parameters are all found is used.
                var values = constructor.GetParameters().Skip(1)
                    .Select(p => type.Assembly.GetTypes().Where(p.ParameterType.IsAssignableFrom)
                        .Select(t => t.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null)).FirstOrDefault(v => v != null))
                    .Prepend(chosen).ToArray();
                if (values.All(v => v != null)) return constructor.Invoke(values);
            }
            // As a last resort, the type must have a parameterless constructor and implement
            // IList.
            var filled = (IList)Activator.CreateInstance(type);
            foreach (var row in chosen)
                filled.Add(row);
            return filled;
        }

        private static void SetValue(object target, string name, string text)
        {
            (target, name) = Owner(target, name);
            var property = target.GetType().GetProperty(name) ?? throw new InvalidOperationException($"no property {name}");
            // An emptied text box gives an empty text, not null.
            property.SetValue(target, Convert(property.PropertyType, text ?? string.Empty));
        }

        private static void SetObject(object target, string name, object value)
        {
            (target, name) = Owner(target, name);
            (target.GetType().GetProperty(name) ?? throw new InvalidOperationException($"no property {name}")).SetValue(target, value);
        }

        private static object Convert(Type type, string text)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            // The word null always gives null, so this literal text cannot be typed into a string
            // property.
            if (text == "null") return null;
            if (t == typeof(string) || t == typeof(object)) return text;
            // Parsing ignores case, so "active" matches Active.
            if (t.IsEnum) return Enum.Parse(t, text, true);
            if (t == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            // Uses the invariant culture whatever the translator's culture is, so "12.5" gives
            // 12.5 for a decimal.
            return System.Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The object holding the last property of a path, and that property's name.
        /// </summary>
        private static (object, string) Owner(object target, string path)
        {
            var dot = path.LastIndexOf('.');
            // For example, "MenuItemsSource[2].SubItems" gives the third item of MenuItemsSource
            // and "SubItems". A path without a dot gives the target itself.
            return dot < 0 ? (target, path) : (Value(target, path[..dot]), path[(dot + 1)..]);
        }

        /// <summary>
        /// A property, or a path into nested rows such as MenuItemsSource[2].SubItems.
        /// </summary>
        private static object Value(object target, string name)
        {
            foreach (var part in name.Split('.'))
            {
                var open = part.IndexOf('[');
                // A null value partway along the path, or an unknown name, throws "no property"
                // with the whole path.
                target = (target?.GetType().GetProperty(open < 0 ? part : part[..open]) ?? throw new InvalidOperationException($"no property {name}")).GetValue(target);
                // Each part may carry one index, e.g. "Cities[1]" reads Cities and then its second
                // row.
                if (open >= 0) target = Item(target, int.Parse(part[(open + 1)..^1]));
            }
            return target;
        }

        /// <summary>
        /// Walks the sequence; an index past the end throws ArgumentOutOfRangeException.
        /// </summary>
        private static object Item(object list, int index) => ((IEnumerable)list).Cast<object>().ElementAt(index);

        private static IEnumerable<PropertyInfo> Properties(object o)
            => o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && p.Name != "TextSource");

        private static object Safe(PropertyInfo p, object o)
        {
            // The innermost exception's type name is shown, e.g. "<NullReferenceException>".
            try { return p.GetValue(o); } catch (Exception ex) { return $"<{ex.GetBaseException().GetType().Name}>"; }
        }

        /// <summary>
        /// Strings are matched before IEnumerable because a string is also enumerable. Collections
        /// show only their count, e.g. "[3 items]".
        /// </summary>
        private static string Format(object value) => value switch
        {
            null => "null",
            string s => $"\"{s}\"",
            IEnumerable e => $"[{e.Cast<object>().Count()} items]",
            _ when value.GetType().IsPrimitive || value is Enum || value is DateTime || value is decimal => System.Convert.ToString(value, CultureInfo.InvariantCulture),
            _ => Describe(value)
        };

        /// <summary>
        /// A row as its simple properties.
        /// </summary>
        public static string Describe(object item)
        {
            if (item == null) return "null";
            var type = item.GetType();
            if (type.IsPrimitive || item is string || item is Enum) return item.ToString();
            // A dictionary's row, such as a nurse and her cells on the board.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                return $"{Describe(Value(item, "Key"))} => {Format(Value(item, "Value"))}";
            // Only simple-valued properties appear, giving something like "Row {Id=3, Name=A}".
            // Nested objects and lists are left out.
            var parts = Properties(item)
                .Where(p => p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType.IsEnum || p.PropertyType == typeof(DateTime) || Nullable.GetUnderlyingType(p.PropertyType) != null)
                .Select(p => $"{p.Name}={Safe(p, item)}");
            return $"{type.Name} {{{string.Join(", ", parts)}}}";
        }

        private static (string, string) Split(string text)
        {
            var parts = text.Split(' ', 2);
            // With no space, the second part is null, e.g. "Save" gives ("Save", null).
            return (parts[0], parts.Length > 1 ? parts[1] : null);
        }
    }
}
