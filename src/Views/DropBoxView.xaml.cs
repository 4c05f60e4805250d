/*
 * Runs a page that signs the user in to DropBox or creates a DropBox account, showing one panel at
 * a time out of a home, a login and a register panel. The panels are kept in _navHistory as a
 * stack: pushing a panel shows it and hides the one below, and the back key pops the top panel
 * until only the home panel remains. A successful login stores the login and the email in the
 * SettingsViewModel taken from the DataContext, then returns to the previous page. A successful
 * registration moves on to the login panel.
 */
using System;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using BingleMaps.ViewModels;
using DropNet.Models;
using RestSharp;
using BingleMaps.Services;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace BingleMaps.Views
{
    public partial class DropBoxView
    {
        /// <summary>
        /// Only the last element is visible; the CollectionChanged handler below keeps this true on
        /// each Add and Remove.
        /// </summary>
        private readonly ObservableCollection<FrameworkElement> _navHistory = new ObservableCollection<FrameworkElement>();
        private readonly SettingsViewModel _settings;
        private readonly Regex _emailRegex = new Regex("^[a-z0-9._%-]+@[a-z0-9.-]+\\.[a-z]{2,4}$", RegexOptions.IgnoreCase);

        public DropBoxView()
        {
            InitializeComponent();

            // The cast assumes the DataContext set up during InitializeComponent is a
            // SettingsViewModel; logins are written into that instance.
            _settings = (SettingsViewModel)DataContext;

            _navHistory.CollectionChanged += (s, e) =>
            {
                // Only single-item Add and Remove are handled; any other action changes no
                // visibility.
                switch(e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        if(_navHistory.Count > 1)
                        {
                            _navHistory[_navHistory.Count - 2].Visibility = Visibility.Collapsed;
                        }
                        ((FrameworkElement)e.NewItems[0]).Visibility = Visibility.Visible;
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        ((FrameworkElement)e.OldItems[0]).Visibility = Visibility.Collapsed;
                        // After a Remove, the new last panel is shown. This relies on the back
                        // handler never popping the home panel, which would leave the collection
                        // empty.
                        _navHistory[_navHistory.Count - 1].Visibility = Visibility.Visible;
                        break;
                }
            };

            // HomePanel is added after subscribing, so the handler makes it visible; with a count
            // of one, nothing is hidden.
            _navHistory.Add(HomePanel);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // With no page behind this one, the press is cancelled, so the back key does nothing
            // here.
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                base.OnBackKeyPress(e);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void GoToLoginButtonClick(object sender, RoutedEventArgs e)
        {
            _navHistory.Add(LoginPanel);
        }

        private void GoToRegisterButtonClick(object sender, RoutedEventArgs e)
        {
            _navHistory.Add(RegisterPanel);
        }

        private void LoginButtonClick(object sender, RoutedEventArgs e)
        {
            bool valid = true;
            // Both errors are cleared first and both checks always run, so each attempt shows
            // exactly the current failures, possibly both at once. Passwords shorter than six
            // characters are rejected.
            LoginEmailErrorTextBlock.Visibility = LoginPasswordErrorTextBlock.Visibility = Visibility.Collapsed;

            if(LoginEmailTextBox.Text.Length == 0 || !_emailRegex.IsMatch(LoginEmailTextBox.Text))
            {
                LoginEmailErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if(LoginPasswordBox.Password.Length < 6)
            {
                LoginPasswordErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if (!valid) return;

            ProgressBar.IsIndeterminate = true;

            DropBoxServices.Login(LoginEmailTextBox.Text, LoginPasswordBox.Password, login =>
            {
                ProgressBar.IsIndeterminate = false;
                // A null login signals failure; the progress bar has already been stopped in
                // either case.
                if (login == null)
                {
                    MessageBox.Show("There was a problem logging in to your DropBox account. Please check that the email/password are correct and try again.",
                        "Login Failed", MessageBoxButton.OK);
                    return;
                }

                // The email is read from the text box when the callback runs, not when the button
                // was pressed.
                _settings.DropNetUserLogin = login;
                _settings.UserLoginName = LoginEmailTextBox.Text;
                NavigationService.GoBack();
            });            
        }

        private void RegisterButtonClick(object sender, RoutedEventArgs e)
        {
            bool valid = true;
            // All five error labels are reset before the checks. Every check runs, so each failing
            // field is flagged together, and the confirmation must equal the password exactly.
            RegisterEmailErrorTextBlock.Visibility = RegisterPasswordErrorTextBlock.Visibility = ConfirmPasswordErrorTextBlock.Visibility = 
                FirstNameErrorTextBlock.Visibility = LastNameErrorTextBlock.Visibility = Visibility.Collapsed;

            if (RegisterEmailTextBox.Text.Length == 0 || !_emailRegex.IsMatch(RegisterEmailTextBox.Text))
            {
                RegisterEmailErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if (RegisterPasswordBox.Password.Length < 6)
            {
                RegisterPasswordErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if (ConfirmPasswordBox.Password != RegisterPasswordBox.Password)
            {
                ConfirmPasswordErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if (FirstNameTextBox.Text.Length == 0)
            {
                FirstNameErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if(LastNameTextBox.Text.Length == 0)
            {
                LastNameErrorTextBlock.Visibility = Visibility.Visible;
                valid = false;
            }

            if (!valid) return;

            ProgressBar.IsIndeterminate = true;

            // The callback stops the progress bar on every answer; on OK it goes on to the login
            // panel, and a failure shows a message.
            DropBoxServices.CreateAccount(RegisterEmailTextBox.Text, FirstNameTextBox.Text, LastNameTextBox.Text, RegisterPasswordBox.Password, rsp =>
            {
                ProgressBar.IsIndeterminate = false;
                if (rsp.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    GoToLoginButtonClick(sender, e);
                    return;
                }

                MessageBox.Show("There was a problem creating your DropBox account, please try again later.", "Register Failed", MessageBoxButton.OK);
            });
        }

        private void PhoneApplicationPageBackKeyPress(object sender, CancelEventArgs e)
        {
            // For example, with Home, Register and Login stacked, two presses pop Login and then
            // Register. The third press, with only Home left, is not cancelled and goes on to the
            // page's normal back handling.
            if (_navHistory.Count <= 1) return;
            e.Cancel = true;
            _navHistory.RemoveAt(_navHistory.Count - 1);
        }
    }
}
