/*
 * Registers or unregisters applications through RegisterlApp from the command line. Main checks
 * the first argument and picks the program directory: the second argument, or else this
 * executable's folder. It then connects, runs the one matching command and disconnects in a
 * finally block. Exceptions are logged and printed, not rethrown.
 */
using System;
using System.IO;

namespace NoahAppsRegister
{
    class NoahAppsRegister
    {
        private static void Usage()
        {
            Console.WriteLine("Usage: NoahAppsRegister register [<path>] | NPregister [<path>] | unregister \r\n\r\nregister:   Register Noah applications:\r\n" + RegisterlApp.GetAppNames() + "\r\n            The applications is set as preferred applications if no other\r\n            application is set as preferred.\r\nFRegister:  Same as register, but will unconditionally set the application\r\n            as preferred.\r\nNPregister: Same as register except that the applications is not set to be\r\n            preferred applications.\r\nunregister: Unregister the the noah applications.\r\n\r\nThe programs are assumed to be in the same path as this installation program\r\nif <path> is omitted else <path> is the full path to the program.\r\n" );
        }

        static void Main(string[] args)
        {
            // With no arguments, or a lone help switch, only the usage text is printed.
            if (args.Length == 0 || (args.Length == 1 && (args[0] == "?" || args[0] == "/?" || args[0] == "-?")))
            {
                Usage();
                return;
            }
                                
            string exeStartIn;
            // A path is taken only when there are exactly two arguments; with three or more, the
            // extras are ignored and the executable's own folder is used.
            if (args.Length == 2) 
                exeStartIn = args[1];
            else  
                exeStartIn = Path.GetDirectoryName( System.Reflection.Assembly.GetExecutingAssembly().Location );
            
			// Lowercasing makes commands case-insensitive, so "FRegister" as shown in the usage
			// text matches "fregister".
			String cmd = args[0].ToLower();
            if( cmd == "register" || cmd == "fregister" || cmd == "npregister" || cmd == "unregister" )
            {


                // Created before the try block so that Disconnect in finally still runs if Connect
                // throws.
                RegisterlApp app = new RegisterlApp();
           
                try
                {
                    app.Connect();
                       
                    // The three register commands differ only in the two boolean flags passed
                    // around the path.
                    if (cmd == "register")
                        app.Register(true, exeStartIn, true);
                    if (cmd == "fregister")
                        app.Register(true, exeStartIn, false);
                    if (cmd == "npregister")
                        app.Register(false, exeStartIn, true);
                    if (cmd == "unregister")
                        app.Uninstall();
                }
                catch( Exception ex)
                {
                    log4net.l.log.ErrorFormat("Main: exception caught {0}", ex);
                    Console.WriteLine("Exception caught: {0}", ex.ToString());
                }
                finally
                {
                    app.Disconnect();
                }
           }
           else
           {
               // An unknown command prints this message and nothing is connected.
               Console.WriteLine("Illegal command line patameter {0}", args[0]);
           }
        }
    }
}
