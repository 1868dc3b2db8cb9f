/*
 * Checks each WCF user name and password against the pair loaded by ConfigManager and throws a
 * FaultException on any mismatch; both comparisons are ordinal and case-sensitive.
 */
using System;
using System.IdentityModel.Selectors;
using System.ServiceModel;

using BackupManager.Configuration;

namespace BackupManager.Authentication
{
    public class CustomUserNamePasswordValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            if (!userName.Equals(ConfigManager.Instance.AuthenticationUserName)
                || !password.Equals(ConfigManager.Instance.AuthenticationPassword))
            {
                throw new FaultException("Invalid username / password combination!");
            }
        }
    }
}
