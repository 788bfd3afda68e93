/*
 * Command-line demo that loads an account file, adds one account of the parsed type and saves. It
 * then reads the same file back through a second manager to list what was stored, and finally logs
 * in and out on the first manager. Only the first manager has a handler, so only its user changes
 * are printed. It returns 1 for a wrong argument count or an unknown type, and 0 otherwise.
 */
using System;

namespace zennoMex
{
    public class Program
    {
        public static int Main( string[] args )
        {
            if (args.Length != 4)
            {
                Console.WriteLine( "usage: FILE NAME PASSWORD TYPE (OP, Engineer, Manager or Super)" );
                return 1;
            }

            AccountType type;
            // Parsing ignores case, so "manager" and "Manager" select the same AccountType.
            if (!Enum.TryParse( args[3], true, out type ))
            {
                Console.WriteLine( "unknown type: " + args[3] );
                return 1;
            }

            var manager = new AccountManager( );
            manager.LinkAccountChanged += ( sender, e ) =>
                Console.WriteLine( "LinkAccountChanged: " + manager.NowUser.UserName + " (" + manager.NowUser.Type + ")" );

            Console.WriteLine( "Load: " + manager.Load( args[0] ) );
            Console.WriteLine( "AddAccount: " + manager.AddAccount( args[1], args[2], type ) );
            Console.WriteLine( "Save: " + manager.Save( ) );

            // A fresh manager reading the same path shows what Save actually wrote, apart from the
            // first manager's in-memory list.
            var reloaded = new AccountManager( );
            Console.WriteLine( "Load again: " + reloaded.Load( args[0] ) );
            Console.WriteLine( "UserCount: " + reloaded.UserCount );
            for (int i = 0; i < reloaded.UserCount; i++)
            {
                var user = reloaded.GetUser( i );
                Console.WriteLine( "  " + user.UserName + " (" + user.Type + ")" );
            }

            // Login and Logout run on the first manager, so its LinkAccountChanged handler reports
            // these changes.
            Console.WriteLine( "Login: " + manager.Login( args[1], args[2] ) );
            Console.WriteLine( "Logout" );
            manager.Logout( );
            return 0;
        }
    }
}
