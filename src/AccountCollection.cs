/*
 * Holds stored accounts in order and looks them up by name, or by name and password, with linear
 * scans that stop at the first match, so when two entries share a name only the earlier one is
 * found.
 */
using System.Collections.ObjectModel;

namespace zennoMex
{
    public class AccountCollection : Collection<AccountItem>
    {
        public bool Exists( string user_name )
        {
            foreach (var item in this)
            {
                if (item.IsSameAs( user_name ))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when no entry matches both values.
        /// </summary>
        public AccountItem GetItem( string user_name, string password )
        {
            foreach (var item in this)
            {
                if (item.IsSameAs( user_name, password ))
                {
                    return item;
                }
            }

            return null;
        }

        public AccountItem GetItem( string user_name )
        {
            foreach (var item in this)
            {
                if (item.IsSameAs( user_name ))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
