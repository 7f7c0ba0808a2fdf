/*
 * Replaces an all-digit account with a "department_name" label found through the address book and
 * passes that label to Global.SQLiteClient with the record id. Accounts containing any non-digit
 * character are shown unchanged and never looked up. Null elements give null, while a null values
 * array or any exception from the lookup or the database call gives an empty string. The lookup
 * and the update run inside Convert, so they happen each time the binding evaluates.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Data;
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Linq;

namespace DaldaNex
{
    public class PhoneToNameConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                if (value[0]==null || value[1]==null)
	            {
                    return null;
	            }
                string accountName = string.Empty;
                string account = value[0].ToString();
                string recordId = value[1].ToString();
                if (IsPhoneNo(account))
                {
                    // Only the first matching person is used when several share the mobile number.
                    List<Person> personsList = AddressbookManager.Call.QueryPersonsByMobileSync(account);
                    Person person = personsList.FirstOrDefault();
                    accountName = account;
                    // A phone account with no match or no department displays as the number.
                    if (person != null && !string.IsNullOrEmpty(person.DepartName))
                    {
                        accountName = person.DepartName + "_" + person.Name;
                        // For example, account "12345" matching a person in department D named N
                        // shows "D_N", and that label is passed with recordId to
                        // UpdateMessageRecordMemberAccout.
                        Global.SQLiteClient.UpdateMessageRecordMemberAccout(account, accountName, recordId);
                    }
                }
                else
                {
                    accountName = account;
                }
                return accountName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }

        public bool IsPhoneNo(string phoneno)
        {
            // The pattern allows zero digits, so an empty account counts as a phone number and is
            // looked up. A leading + or a space makes the match fail.
            return Regex.IsMatch(phoneno, @"^[0-9]*$");
        }
    }
}
