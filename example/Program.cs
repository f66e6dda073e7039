/*
 * Sets Example as the main component before any Manager call, then maps the first argument to one
 * Manager call. The activate, refresh, deactivate and check verbs print the returned
 * LicenseResult. The view and metadata verbs show their own output and return early. Anything
 * else, including no arguments, prints the verb list.
 */
using System;
using Belrezo.Licensing.Objects;

namespace Belrezo.Licensing.Example
{
    /// <summary>
    /// A short host program: runs one licensing verb and prints its result.
    /// </summary>
    public static class Program
    {
        private const string Verbs = "verbs: activate | refresh [--console] [--force] | deactivate | view | check NAME | metadata NAME KEY";

        /// <summary>
        /// Runs the verb given in the arguments.
        /// </summary>
        /// <param name="args">The verb and its arguments.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            Manager.MainComponent = "Example";
            LicenseResult result;
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "activate":
                    result = Manager.UpdateLicense(true);
                    break;
                case "refresh":
                    // IndexOf greater than 0 finds a flag at any position after the verb, so
                    // "refresh --console" sets the second argument true, and the flags may come in
                    // either order.
                    result = Manager.UpdateLicense(false, Array.IndexOf(args, "--console") > 0, Array.IndexOf(args, "--force") > 0);
                    break;
                case "deactivate":
                    result = Manager.DeactivateLicense();
                    break;
                case "view":
                    Manager.ViewLicense();
                    return;
                // With no NAME the when clause fails, and the verb falls through to default, which
                // prints the verb list.
                case "check" when args.Length > 1:
                    result = Manager.CheckComponent(args[1]);
                    break;
                case "metadata" when args.Length > 2:
                    // For "metadata Editor Seats", args[1] is the component and args[2] the key,
                    // so it prints "Seats = '…'" with the value between quotes.
                    Console.WriteLine("{0} = '{1}'", args[2], Manager.GetMetadata(args[1], args[2]));
                    return;
                default:
                    Console.WriteLine(Verbs);
                    return;
            }
            Console.WriteLine("IsValid: {0}, Message: {1}", result.IsValid, result.Message);
        }
    }
}
