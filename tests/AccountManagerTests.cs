/*
 * xUnit tests for AccountManager and AccountItem. xUnit builds a new class instance for each test,
 * so every test gets its own temporary directory, its own manager and a zeroed m_changes; Dispose
 * removes the directory afterwards. The constructor counts LinkAccountChanged events in m_changes,
 * which lets tests check exactly when the signed-in user changes. The cases cover login and logout
 * with the built-in admin and default accounts and an added one, the rules for adding, finding and
 * deleting, a save and load round trip, file errors, and copying and comparing an AccountItem.
 */
using System;
using System.IO;
using Xunit;

namespace zennoMex
{
    public class AccountManagerTests : IDisposable
    {
        public AccountManagerTests( )
        {
            // A random Guid folder keeps each test's accounts file apart from the others.
            m_dir = Path.Combine( Path.GetTempPath( ), Guid.NewGuid( ).ToString( ) );
            Directory.CreateDirectory( m_dir );
            m_file = Path.Combine( m_dir, "accounts.dat" );
            m_manager = new AccountManager( );
            m_manager.LinkAccountChanged += ( sender, e ) => m_changes++;
        }

        public void Dispose( )
        {
            // Recursive delete removes the accounts file along with the folder.
            Directory.Delete( m_dir, true );
        }

        [Fact]
        public void LoginAndLogoutFollowTheSignedInUser( )
        {
            m_manager.AddAccount( "ann", "secret", AccountType.Manager );

            // Wrong passwords for both built-in accounts fail and raise no change event.
            Assert.False( m_manager.Login( "admin", "password" ) );
            Assert.False( m_manager.Login( "default", "password" ) );
            Assert.Equal( 0, m_changes );

            Assert.True( m_manager.Login( "admin", "super-secret" ) );
            Assert.Equal( AccountType.Super, m_manager.NowUser.Type );
            Assert.Equal( 1, m_changes );

            // Logging in again as the user already signed in keeps the count at 1, so the event
            // fires only on a real change of user.
            Assert.True( m_manager.Login( "admin", "super-secret" ) );
            Assert.Equal( 1, m_changes );

            Assert.True( m_manager.Login( "default", "engineer-secret" ) );
            Assert.Equal( AccountType.Engineer, m_manager.NowUser.Type );
            Assert.True( m_manager.Login( "ann", "secret" ) );
            Assert.True( m_manager.NowUser.IsSameAs( "ann", "secret", AccountType.Manager ) );
            // Switching to the built-in default account and then to the added account adds two
            // events: 1 + 2 = 3.
            Assert.Equal( 3, m_changes );

            // A failed login leaves the previous user signed in instead of logging out.
            Assert.False( m_manager.Login( "ann", "wrong" ) );
            Assert.Equal( "ann", m_manager.NowUser.UserName );

            m_manager.Logout( );
            // After logout NowUser is a placeholder named "unknown" with type Unknown, not null.
            Assert.Equal( "unknown", m_manager.NowUser.UserName );
            Assert.Equal( AccountType.Unknown, m_manager.NowUser.Type );
            Assert.Equal( 4, m_changes );

            // A second Logout with nobody signed in raises no event, and added accounts still log
            // in afterwards.
            m_manager.Logout( );
            Assert.Equal( 4, m_changes );
            Assert.True( m_manager.Login( "ann", "secret" ) );
        }

        [Fact]
        public void StoredAccountsAreAddedFoundAndDeleted( )
        {
            Assert.True( m_manager.AddAccount( "ann", "secret", AccountType.OP ) );
            // A duplicate name is refused even with a different password and type, and the
            // built-in names are reserved, so the count stays at 1.
            Assert.False( m_manager.AddAccount( "ann", "other", AccountType.Manager ) );
            Assert.False( m_manager.AddAccount( "admin", "x", AccountType.OP ) );
            Assert.False( m_manager.AddAccount( "default", "x", AccountType.OP ) );
            Assert.Equal( 1, m_manager.UserCount );
            Assert.Equal( "ann", m_manager.GetUser( 0 ).UserName );
            // GetUser covers only added accounts and returns null out of range instead of
            // throwing.
            Assert.Null( m_manager.GetUser( 1 ) );
            Assert.Null( m_manager.GetUser( -1 ) );

            // Exists and GetItem also see the built-in accounts, which UserCount does not count.
            Assert.True( m_manager.Exists( "admin" ) );
            Assert.True( m_manager.Exists( "default" ) );
            Assert.True( m_manager.Exists( "ann" ) );
            Assert.False( m_manager.Exists( "bob" ) );
            Assert.Equal( AccountType.Super, m_manager.GetItem( "admin" ).Type );
            Assert.Equal( AccountType.Engineer, m_manager.GetItem( "default", "engineer-secret" ).Type );
            Assert.Equal( "secret", m_manager.GetItem( "ann" ).Password );
            // The two-argument GetItem returns null on a password mismatch, while the one-argument
            // form ignores the password.
            Assert.NotNull( m_manager.GetItem( "ann", "secret" ) );
            Assert.Null( m_manager.GetItem( "ann", "wrong" ) );
            Assert.Null( m_manager.GetItem( "admin", "wrong" ) );

            Assert.True( m_manager.DeleteAccount( "ann" ) );
            Assert.Equal( 0, m_manager.UserCount );
            Assert.False( m_manager.Exists( "ann" ) );
        }

        [Fact]
        public void AccountsAreKeptInTheFile( )
        {
            // Loading a missing file returns false, yet the later Save without a path still
            // succeeds, so Load keeps the path even when it fails.
            Assert.False( m_manager.Load( m_file ) );
            // A non-ASCII password checks that the text survives the round trip through the file.
            m_manager.AddAccount( "ann", "pässwört", AccountType.Manager );
            Assert.True( m_manager.Save( ) );

            var reloaded = new AccountManager( );
            Assert.True( reloaded.Load( m_file ) );
            Assert.Equal( 1, reloaded.UserCount );
            Assert.True( reloaded.GetUser( 0 ).IsSameAs( "ann", "pässwört", AccountType.Manager ) );
        }

        [Fact]
        public void FileErrorsReturnFalseAndReleaseTheFile( )
        {
            // Save before any Load has no path to write to and returns false.
            Assert.False( m_manager.Save( ) );

            File.WriteAllText( m_file, "not an account file" );
            // A file that cannot be parsed fails to load, and the following Save and fresh Load on
            // the same path show the file was left usable.
            Assert.False( m_manager.Load( m_file ) );
            m_manager.AddAccount( "ann", "secret", AccountType.OP );
            Assert.True( m_manager.Save( ) );
            Assert.True( new AccountManager( ).Load( m_file ) );
        }

        [Fact]
        public void AccountItemCopiesAndComparesAllFields( )
        {
            var item = new AccountItem( "ann", "secret", AccountType.Manager );
            // Changing the clone's password leaves the original unchanged, so DeepClone copies the
            // item instead of sharing it.
            var clone = item.DeepClone( );
            clone.Password = "other";
            Assert.Equal( "secret", item.Password );

            // Update with null changes nothing, as the next assertion confirms.
            item.Update( null );
            Assert.True( item.IsSameAs( "ann", "secret", AccountType.Manager ) );
            Assert.False( item.IsSameAs( "ann", "secret", AccountType.OP ) );
            Assert.False( item.IsSameAs( clone ) );

            item.Update( clone );
            Assert.True( item.IsSameAs( clone ) );
            // After Update the item holds the clone's changed password, so a check with the old
            // password fails.
            Assert.False( item.IsSameAs( "ann", "secret" ) );
        }

        private string m_dir;
        private string m_file;
        private AccountManager m_manager;
        /// <summary>
        /// Number of LinkAccountChanged events raised since this test's manager was created.
        /// </summary>
        private int m_changes;
    }
}
