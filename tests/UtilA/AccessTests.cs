/*
 * Checks role-based access and password rules. A role tree is read from XML, looked up by path,
 * and queried through a per-user access cache under different flag settings. A password policy is
 * then tested on passwords it generates itself and on hand-written passwords that each break one
 * rule.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;
using Sollavo.Util.Authentication;
using Sollavo.Util.Roles;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class AccessTests
    {
        /// <summary>
        /// Edit has no Permissions attribute, so its permissions come from Orders. Purge sits under
        /// Admin, which requires both trade and admin.
        /// </summary>
        const string ROLES =
            "<RoleAccess><ContainerItem Name='Orders' Permissions='trade'>" +
            "<ControlItem Name='View' Permissions='read'/><ControlItem Name='Edit'/>" +
            "<ContainerItem Name='Admin' Permissions='trade,admin'><ControlItem Name='Purge'/></ContainerItem>" +
            "</ContainerItem></RoleAccess>";

        [Fact]
        public void RoleTreeAndAccessCache()
        {
            var access = (RoleAccess)new XmlSerializer(typeof(RoleAccess)).Deserialize(new StringReader(ROLES));
            // Path lookup ignores case: 'orders/EDIT' finds the item, and its qualified name keeps
            // the case from the XML.
            BaseRoleItem edit = access.Find("orders/EDIT");
            Assert.Equal("Orders/Edit", edit.QualifiedName);
            Assert.Equal(new[] { "trade" }, edit.Permissions);                          // inherited
            Assert.Equal("Orders/Admin/Purge", access.Find("Orders/Admin/Purge").QualifiedName);
            // A path with no configured item gives null rather than throwing.
            Assert.Null(access.Find("Orders/Delete"));

            // The user holds trade and read, with both flags false. The calls further down turn
            // the flags on and show their effect.
            var user = new RoleAccessCache(new List<string> { "trade", "read" }, access, false, false);
            Assert.True(user.HasAccess("Orders", "View"));
            // Purge is governed by Admin's trade,admin permissions. This user lacks admin, so
            // access is refused.
            Assert.False(user.HasAccess("Orders/Admin", "Purge"));
            Assert.True(user.HasAccess("Reports"));                                      // not configured
            // With the first flag true, even an empty role list reaches Orders/Admin.
            Assert.True(new RoleAccessCache(new List<string>(), access, true, false).HasAccess("Orders/Admin"));
            // With both flags true, a user holding trade is refused Orders.
            Assert.False(new RoleAccessCache(new List<string> { "trade" }, access, true, true).HasAccess("Orders"));
        }

        [Fact]
        public void PasswordPolicyRules()
        {
            var policy = new PasswordPolicy
            {
                MinimumPasswordLength = 8, MinimumUppercaseCharacters = 1, MinimumLowercaseCharacters = 1,
                MinimumNumericCharacters = 1, MinimumSpecialCharacters = 1, AllowedSpecialCharacters = "!,#",
                DisallowWhitespace = true, DisallowUsername = true, DisallowedWords = "password,admin",
                DisallowPreviousPassword = true, EnforceNumericsInMiddle = true,
            };
            var users = new StringCollection { "jsmith" };
            // Each of twenty generated passwords must pass every rule. validatePassword reports
            // success as an empty string.
            for (int i = 0; i < 20; i++)
            {
                string generated = policy.generatePassword("jsmith");
                Assert.Equal("", policy.validatePassword(generated, generated, users, null));
            }

            policy.DisallowedPatterns = new List<DisallowedPattern> { new DisallowedPattern { Expression = @"(\d)\1\1", Message = "No repeats." } };
            // Each candidate is confirmed against itself. The stored hash of a previous password
            // lets the reuse rule fire.
            System.Func<string, string> check = p => policy.validatePassword(p, p, users, PasswordPolicy.GetHashedString("Qwer1!ty"));
            Assert.Equal("", check("Ab1cd#ef"));
            Assert.Equal("Password cannot be blank.", check(""));
            Assert.Equal("New password entries do not match.", policy.validatePassword("Ab1cd#ef", "Ab1cd#eg", users, null));
            Assert.Equal("Password must be at least 8 character(s) long.", check("Ab1!"));
            Assert.Equal("Password must not contain whitespace.", check("Ab1 cd#ef"));
            Assert.Equal("Password must not contain your username.", check("xJSmith1!"));
            Assert.Equal("Password must not be the same as the previous password.", check("Qwer1!ty"));
            // "Admin" matches the disallowed word "admin" regardless of case.
            Assert.StartsWith("Password cannot contain", check("Admin1!xy"));
            // A digit only in the first position fails the middle-numerics rule, even though every
            // other rule passes.
            Assert.Equal("At least one numeric character must be present in the middle of the password.", check("1Abcdefg!"));
            Assert.Equal("Password must contain at least 1 uppercase character.", check("ab1cd#ef"));
            // '?' is not in the allowed list. The message lists the allowed characters joined by
            // ", ".
            Assert.Equal("Only the following special characters are allowed in the password: !, #", check("Ab1cde?f"));
            Assert.Equal("Password must contain at least 1 punctuation character.", check("Ab1cdefg"));
            // Three repeated digits match the pattern, and the pattern's own message is returned.
            Assert.Equal("No repeats.", check("Ab111cd!"));

            // confirmPassword takes a stored hash and a plain password. A matching pair gives
            // true, and a mismatched pair gives false.
            Assert.True(policy.confirmPassword(PasswordPolicy.GetHashedString("Ab1cd#ef"), "Ab1cd#ef"));
            Assert.False(policy.confirmPassword("Ab1cd#ef", "Ab1cd#eg"));
        }
    }
}
