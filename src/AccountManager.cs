/*
 * Tracks the signed-in account and a list of accounts saved to a binary file. Two built-in
 * accounts, whose passwords come from app settings, are checked before the list on every lookup,
 * so they cannot be added, shadowed or removed through the list. Save writes to the path recorded
 * by the last Load call, even when that file did not exist. Login and Logout copy fields into one
 * current-user object and raise LinkAccountChanged only when its contents change.
 */
using System;
using System.Collections.Generic;
using System.Text;


using System.IO;
using System.Configuration;

using System.Windows.Forms;

namespace zennoMex
{
    public class AccountManager
    {
        public event EventHandler LinkAccountChanged;

        /// <summary>
        /// m_now_user is a separate instance that only receives copies, so NowUser returns the same
        /// reference for the manager's lifetime; it starts as a copy of the unknown account, named
        /// "unknown".
        /// </summary>
        public AccountManager( )
        {
            m_now_user = new AccountItem( "Unknown", "", AccountType.Unknown );
            m_super_user = new AccountItem( "admin", ConfigurationManager.AppSettings["SuperUserPassword"], AccountType.Super );
            m_default_user = new AccountItem( "default", ConfigurationManager.AppSettings["DefaultUserPassword"], AccountType.Engineer );
            m_unknown_user = new AccountItem( "unknown", "", AccountType.Unknown );

            m_now_user.Update( m_unknown_user );

            m_user_list = new AccountCollection( );
        }

        /// <summary>
        /// File layout: an Int32 count, then for each account three length-prefixed Base64 strings
        /// holding the UTF-8 name, password and role name. The list is cleared first, so if reading
        /// fails midway the entries read so far remain and false is returned.
        /// </summary>
        public bool Load( string file )
        {
            m_account_file = file;

            if (!File.Exists( file ))
            {
                return false;
            }

            try
            {
                m_user_list.Clear( );
                using (FileStream fs = new FileStream( file, FileMode.Open, FileAccess.Read ))
                {
                    BinaryReader br = new BinaryReader( fs );
                    int count = br.ReadInt32( );
                    for (int i = 0; i < count; i++)
                    {
                        string name = DecodeString( br.ReadString( ) );
                        string pass = DecodeString( br.ReadString( ) );
                        AccountType type;
                        // Role text that does not parse leaves type at its zero value, Unknown;
                        // parsing ignores case, so "engineer" and "Engineer" both give Engineer.
                        Enum.TryParse( DecodeString( br.ReadString( ) ), true, out type );

                        var item = new AccountItem( name, pass, type );
                        m_user_list.Add( item );
                    }

                    br.Close( );
                    fs.Close( );

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public bool Save( )
        {
            try
            {
                // FileMode.Create truncates an existing file, so the whole list is rewritten on
                // each save.
                using (FileStream fs = new FileStream( m_account_file, FileMode.Create ))
                {
                    BinaryWriter bw = new BinaryWriter( fs );

                    bw.Write( m_user_list.Count );
                    foreach (var item in m_user_list)
                    {
                        bw.Write( EncodeString( item.UserName ) );
                        bw.Write( EncodeString( item.Password ) );
                        bw.Write( EncodeString( item.Type.ToString( ) ) );
                    }

                    bw.Close( );
                    fs.Close( );
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The check goes through GetItem, so a name taken by either built-in account is also
        /// rejected; changes stay in memory until Save.
        /// </summary>
        public bool AddAccount( string name, string pass, AccountType type )
        {
            var item = GetItem( name );
            if (item != null)
            {
                return false;
            }

            item = new AccountItem( name, pass, type );
            m_user_list.Add( item );
            return true;
        }

        /// <summary>
        /// Returns true whether or not anything was removed; a built-in name finds the built-in
        /// item, which is not in the list, so Remove leaves the list unchanged.
        /// </summary>
        public bool DeleteAccount( string name )
        {
            var item = GetItem( name );
            if (item != null)
            {
                m_user_list.Remove( item );
            }

            return true;
        }

        public bool Exists( string user_name )
        {
            if (m_super_user.IsSameAs( user_name ))
            {
                return true;
            }
            if (m_default_user.IsSameAs( user_name ))
            {
                return true;
            }
            return m_user_list.Exists( user_name );
        }

        /// <summary>
        /// Built-in accounts are checked first, so they win over a list entry with the same name
        /// and password.
        /// </summary>
        public AccountItem GetItem( string user_name, string password )
        {
            if (m_super_user.IsSameAs( user_name, password ))
            {
                return m_super_user;
            }
            if (m_default_user.IsSameAs( user_name, password ))
            {
                return m_default_user;
            }
            return m_user_list.GetItem( user_name, password );
        }

        public AccountItem GetItem( string user_name )
        {
            if (m_super_user.IsSameAs( user_name ))
            {
                return m_super_user;
            }
            if (m_default_user.IsSameAs( user_name ))
            {
                return m_default_user;
            }
            return m_user_list.GetItem( user_name );
        }

        public AccountItem NowUser
        {
            get 
            {
                return m_now_user;
            }
        }

        public int UserCount
        {
            get
            {
                return m_user_list.Count;
            }
        }

        /// <summary>
        /// Only the stored list is indexed, so UserCount and GetUser never include the built-in
        /// accounts; an out-of-range index gives null.
        /// </summary>
        public AccountItem GetUser( int index )
        {
            if (index >= 0 && index < m_user_list.Count)
            {
                return m_user_list[index];
            }
            return null;
        }

        public void Logout( )
        {
            // Already logged out: nothing is copied and no event is raised.
            if (m_now_user.Type == AccountType.Unknown)
            {
                return;
            }

            m_now_user.Update( m_unknown_user );

            if (LinkAccountChanged != null)
            {
                LinkAccountChanged( this, new EventArgs( ) );
            }
        }

        public bool Login( string user_name, string password )
        {
            var user = GetItem( user_name, password );
            if (user != null)
            {
                // This comparison must come before Update, because after the copy the fields would
                // always match; logging in again as the same account therefore raises no event.
                bool changed = !m_now_user.IsSameAs( user );
                m_now_user.Update( user );
                if (changed && LinkAccountChanged != null)
                {
                    LinkAccountChanged( this, new EventArgs( ) );
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any encoding failure yields an empty string instead of throwing, so Save still writes
        /// the field.
        /// </summary>
        private string EncodeString( string str )
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes( str );
                return Convert.ToBase64String( bytes );
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Malformed Base64 decodes to an empty string, so Load keeps going and an unreadable role
        /// becomes Unknown.
        /// </summary>
        private string DecodeString( string str )
        {
            try
            {
                byte[] bytes = Convert.FromBase64String( str );
                return Encoding.UTF8.GetString( bytes );
            }
            catch
            {
                return "";
            }
        }

        private string m_account_file;
        private AccountItem m_now_user;
        private AccountItem m_super_user;
        private AccountItem m_default_user;
        private AccountItem m_unknown_user;

        private AccountCollection m_user_list;
    }
}
