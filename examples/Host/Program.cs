// The CAD host's part and no more, on the CAD host stand-in (stubs/AutoCAD): loads a plug-in
// assembly, creates its IExtensionApplication, calls Initialize, and runs the [CommandMethod]
// named on the command line, with the answers to its prompts after the name (x,y,z a point, a
// number a distance or angle, "cancel", any other word a keyword). It prints what the command
// wrote to the command line and sent to the host.
//
//   mono Host.exe <plug-in.dll> [COMMAND [answer ...]]
//
// Under Mono, which has no WPF, a plug-in stops where it first reaches a WPF type, and the host
// says so. The shunt and ventilation plug-ins stop in their constructors: they set
// CustomerData, whose system colours are WPF Colors, and 013's connection module keeps its
// page's window. Past those, a command stops where it opens a WPF window or message box (the
// sizing pages, the copy, view, insert and report dialogs).
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace BelviLix.Examples
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Host.exe <plug-in.dll> [COMMAND [answer ...]]");
                return 2;
            }
            Document document = Application.DocumentManager.MdiActiveDocument;
            try
            {
                Type type = LoadableTypes(Assembly.LoadFrom(args[0])).First(IsExtensionApplication);
                var application = (IExtensionApplication)Activator.CreateInstance(type);
                application.Initialize();
                Console.WriteLine("Loaded " + type.FullName);
                if (args.Length > 1)
                {
                    MethodInfo command = type.GetMethods().FirstOrDefault(method => method.GetCustomAttributes<CommandMethodAttribute>()
                        .Any(attribute => string.Equals(attribute.GlobalName, args[1], StringComparison.OrdinalIgnoreCase)));
                    if (command == null)
                    {
                        Console.Error.WriteLine("Unknown command " + args[1]);
                        return 2;
                    }
                    foreach (string answer in args.Skip(2))
                    {
                        document.Editor.Answers.Enqueue(Answer(answer));
                    }
                    command.Invoke(application, null);
                }
                application.Terminate();
            }
            catch (System.Exception e)
            {
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Console.Error.WriteLine("Stopped: " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e.StackTrace);
                return 1;
            }
            finally
            {
                document.Editor.Messages.ForEach(message => Console.WriteLine("> " + message));
                document.SentStrings.ForEach(sent => Console.WriteLine("sent: " + sent));
                document.Editor.Commands.ForEach(sent => Console.WriteLine("command: " + string.Join(" ", sent)));
            }
            return 0;
        }

        /// <summary>The types that load; under Mono those that derive from WPF types don't.</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null).ToArray();
            }
        }

        private static bool IsExtensionApplication(Type type)
        {
            try
            {
                return typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static object Answer(string text)
        {
            string[] coordinates = text.Split(',');
            if (coordinates.Length == 3)
            {
                double[] xyz = coordinates.Select(double.Parse).ToArray();
                return new Point3d(xyz[0], xyz[1], xyz[2]);
            }
            if (double.TryParse(text, out double number))
            {
                return number;
            }
            return text.Equals("cancel", StringComparison.OrdinalIgnoreCase) ? (object)PromptStatus.Cancel : text;
        }
    }
}
