/*
 * Bindable person record with a check box state, name, email and phone, plus a unique id taken
 * from a shared counter. Each setter goes through SetField, so PropertyChanged fires only on a
 * real change. DisplayUser and FullName are built from the fields on each read and raise no events
 * themselves. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace RaltaNix.Models
{
    class UserModel : INotifyPropertyChanged, ICloneable
    {
        private bool isChecked;
        private string firstName;
        private string lastName;
        private string email;
        private string phoneNumber;
        /// <summary>
        /// Static counter shared by all users; Interlocked.Increment keeps ids distinct even when
        /// instances are created on several threads at once.
        /// </summary>
        public static long globalUserID;

        public bool IsChecked
        {
            get => isChecked;
            set { this.SetField<bool>(ref isChecked, value, "IsChecked"); }
        }
        public string FirstName
        {
            get => firstName;
            set { this.SetField<string>(ref firstName, value, "FirstName"); }
        }
        public string LastName
        {
            get => lastName;
            set { this.SetField<string>(ref lastName, value, "LastName"); }
        }
        public string Email
        {
            get => email;
            set { this.SetField<string>(ref email, value, "Email"); }
        }
        public string PhoneNumber
        {
            get => phoneNumber;
            set { this.SetField<string>(ref phoneNumber, value, "PhoneNumber"); }
        }
        /// <summary>
        /// Joins the name, email and phone on three lines separated by "\n"; a null part shows as
        /// empty text.
        /// </summary>
        public string DisplayUser => firstName + " " + lastName + "\n" + email + "\n" + phoneNumber;

        public UserModel(bool isChecked, string firstName, string lastName, string email, string phoneNumber)
        {
            this.isChecked = isChecked;
            this.firstName = firstName;
            this.lastName = lastName;
            this.email = email;
            this.phoneNumber = phoneNumber;
            // The id is fixed at construction and has a private setter, so it names the instance
            // for its lifetime.
            userID = Interlocked.Increment(ref globalUserID);
        }

        public string FullName => firstName + " " + lastName;

        public long userID { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// MemberwiseClone copies every field, including userID and the PropertyChanged handler
        /// list, so the copy carries the same id and notifies the same subscribers as the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
