/*
 * Defines account roles and a mutable account record of name, password and role, with comparisons
 * used for lookup and login. Update copies another record's fields in place, so anyone holding one
 * instance sees the new identity while the reference stays the same.
 */
using System;

namespace zennoMex
{
    /// <summary>
    /// Unknown is zero, so a default or unparsed AccountType reads as Unknown.
    /// </summary>
    public enum AccountType
    {
        Unknown = 0,
        OP = 1,
        Engineer = 2,
        Manager = 3,
        Super = 10
    }

    public class AccountItem
    {
        public AccountItem( )
        {
            UserName = "user";
            Password = "";
            Type = AccountType.OP;
        }

        public AccountItem( string name, string pass, AccountType type )
        {
            UserName = name;
            Password = pass;
            Type = type;
        }

        public AccountItem DeepClone( )
        {
            return new AccountItem( UserName, Password, Type );
        }

        /// <summary>
        /// A null argument leaves this record unchanged.
        /// </summary>
        public void Update( AccountItem user )
        {
            if (user == null)
            {
                return;
            }

            UserName = user.UserName;
            Password = user.Password;
            Type = user.Type;
        }

        /// <summary>
        /// String.Compare here is case-sensitive and culture-aware, so "Admin" and "admin" differ,
        /// while two null names compare equal.
        /// </summary>
        public bool IsSameAs( AccountItem user )
        {
            if (String.Compare( UserName, user.UserName ) != 0)
            {
                return false;
            }

            if (String.Compare( Password, user.Password ) != 0)
            {
                return false;
            }

            if (Type != user.Type)
            {
                return false;
            }

            return true;
        }

        public bool IsSameAs( string name, string pass, AccountType type )
        {
            if (String.Compare( UserName, name ) != 0)
            {
                return false;
            }

            if (String.Compare( Password, pass ) != 0)
            {
                return false;
            }

            if (Type != type)
            {
                return false;
            }

            return true;
        }

        public bool IsSameAs( string name, string pass )
        {
            if (String.Compare( UserName, name ) != 0)
            {
                return false;
            }

            if (String.Compare( Password, pass ) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches on name alone, ignoring password and role; the collection's name-only lookups
        /// use this form.
        /// </summary>
        public bool IsSameAs( string name )
        {
            if (String.Compare( UserName, name ) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These are public fields, so callers can change them directly without going through
        /// Update.
        /// </summary>
        public string UserName;
        public string Password;
        public AccountType Type;
    }
}
