/*
 * Inspects and rewrites Windows access control on installation folders, and clears read-only
 * attributes. The grant methods work per principal: each first strips that principal's Deny rules,
 * then adds a pair of FullControl Allow rules that together cover the folder and everything below
 * it. Each principal sits in its own try block, so a failure is logged as a warning and the next
 * principal is still handled. The private helpers create a missing folder, read its security,
 * change it, write it back, and let exceptions reach those try blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class FileSystemAccessManager
    {
        /// <summary>
        /// Has a side effect: a missing folder is created before its rules are read.
        /// </summary>
        public bool HasWritePermissionOnDir(string path)
        {
            var writeAllow = false;
            var writeDeny = false;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                
                var security = Directory.GetAccessControl(path);
                if (security == null)
                {
                    return false;
                }
                // Includes both explicit and inherited rules, with identities as SIDs so they
                // compare directly against the current token's user and groups.
                AuthorizationRuleCollection rules = security.GetAccessRules(true, true, typeof(SecurityIdentifier));
                if (rules == null)
                {
                    return false;
                }
                // Only the rules of the current user and of its groups apply to it.
                var identity = WindowsIdentity.GetCurrent();
                foreach (FileSystemAccessRule rule in rules)
                {
                    if (rule.IdentityReference != identity.User && identity.Groups?.Contains(rule.IdentityReference) != true)
                    {
                        continue;
                    }

                    // Write combines several write bits, and only rules holding all of them count.
                    // FullControl qualifies, while a rule with only WriteData does not.
                    if ((FileSystemRights.Write & rule.FileSystemRights) == FileSystemRights.Write)
                    {
                        if (rule.AccessControlType == AccessControlType.Allow)
                        {
                            writeAllow = true;
                        }
                        else if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            writeDeny = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including being unable to create or read the folder, reports no
                // permission.
                Logger.LogError($"[HasWritePermissionOnDir] {e}");
                return false;
            }
            // A matching Deny outweighs any Allow. An Allow for a group plus a Deny for the user
            // gives false, and no matching rule at all also gives false.
            return writeAllow && ! writeDeny;
        }
        
        /// <summary>
        /// Clears the read-only attribute on the folder, every subfolder and every file in them. An
        /// item whose attribute cannot be changed is silently skipped.
        /// </summary>
        public void GiveAccessIfReadonly(string path)
        {
            // The top folder first, so the files right inside it are visited as well.
            foreach (var folder in new DirectoryInfo(path).EnumerateDirectories("*", SearchOption.AllDirectories).Prepend(new DirectoryInfo(path)))
            {
                if ((folder.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    try
                    {
                        // XOR runs only when the flag is set, so it clears that flag and keeps the
                        // other attributes.
                        folder.Attributes ^= FileAttributes.ReadOnly;
                    }
                    catch
                    { }
                }
                
                foreach (var file in folder.EnumerateFiles())
                {
                    if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        try 
                        { 
                            file.Attributes ^= FileAttributes.ReadOnly; 
                        } 
                        catch 
                        { }
                    }
                }
            }
        }
        
        /// <summary>
        /// Turns off inheritance and discards the inherited rules, leaving only rules set directly
        /// on the folder. Errors are not caught here.
        /// </summary>
        public void RemovePermissions(string path)
        {
            DirectorySecurity ds = Directory.GetAccessControl(path);
            ds.SetAccessRuleProtection(true,false);
            Directory.SetAccessControl(path,ds);
        }

        /// <summary>
        /// Same as GrantAcl, but only for the Administrators group and LocalSystem.
        /// </summary>
        public void GrantAdminAcl(string fullPath)
        {
            if (!Directory.Exists(fullPath))
            {
                return;
            }
            
            try
            {
                RemoveAcl(fullPath, WellKnownSidType.BuiltinAdministratorsSid);
                SetAcl(fullPath, WellKnownSidType.BuiltinAdministratorsSid);                
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 1] {e.Message}");
            }

            try
            {
                RemoveAcl(fullPath, WellKnownSidType.LocalSystemSid);
                SetAcl(fullPath, WellKnownSidType.LocalSystemSid);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 4] {e.Message}");
            }
        }
        
        /// <summary>
        /// Gives FullControl to Administrators, Users, the current user by account name, and
        /// LocalSystem, in that order. Returns quietly if the folder does not exist.
        /// </summary>
        public void GrantAcl(string fullPath)
        {
            if (!Directory.Exists(fullPath))
            {
                return;
            }
            
            try
            {
                RemoveAcl(fullPath, WellKnownSidType.BuiltinAdministratorsSid);
                SetAcl(fullPath, WellKnownSidType.BuiltinAdministratorsSid);                
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 1] {e.Message}");
            }

            try
            {
                RemoveAcl(fullPath, WellKnownSidType.BuiltinUsersSid);
                SetAcl(fullPath, WellKnownSidType.BuiltinUsersSid);                
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 2] {e.Message}");
            }
            
            try
            {
                var user = WindowsIdentity.GetCurrent().Name;
                RemoveAcl(fullPath, user);
                SetAcl(fullPath, user);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 3] {e.Message}");
            }

            try
            {
                RemoveAcl(fullPath, WellKnownSidType.LocalSystemSid);
                SetAcl(fullPath, WellKnownSidType.LocalSystemSid);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 4] {e.Message}");
            }
        }

        /// <summary>
        /// Removes the Allow rules of Users and the current user, while Administrators and
        /// LocalSystem keep theirs. Each removal fails independently and only logs a warning.
        /// </summary>
        public void RemoveUserAcl(string fullPath)
        {
            if (!Directory.Exists(fullPath))
            {
                return;
            }
            
            try
            {
                RemoveAcl(fullPath, WellKnownSidType.BuiltinUsersSid, AccessControlType.Allow);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 2] {e.Message}");
            }
            
            try
            {
                var user = WindowsIdentity.GetCurrent().Name;
                RemoveAcl(fullPath, user, AccessControlType.Allow);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[GrantAcl - 3] {e.Message}");
            }
        }
        
        /// <summary>
        /// The principal is given by account name, in the form WindowsIdentity.Name returns.
        /// </summary>
        private void SetAcl(string fullPath, string user)
        {
            // The inherit-only rule reaches every subfolder and file but not the folder itself.
            // The NoPropagateInherit rule covers the folder and passes only to its direct
            // children. Together they give FullControl on the whole tree.
            var accessRule = new FileSystemAccessRule(user,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                AccessControlType.Allow);

            var ruleInherit = new FileSystemAccessRule(user,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow);

            SetAcl(fullPath, accessRule, ruleInherit);
        }

        /// <summary>
        /// Defaults to Deny, so the grant methods clear blocking rules before adding their Allow
        /// rules. RemoveUserAcl passes Allow instead.
        /// </summary>
        private void RemoveAcl(string fullPath, string user, AccessControlType type = AccessControlType.Deny)
        {
            var accessRule = new FileSystemAccessRule(user,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                type);

            var ruleInherit = new FileSystemAccessRule(user,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                type);

            RemoveAcl(fullPath, accessRule, ruleInherit);
        }
        
        private void SetAcl(string fullPath, WellKnownSidType wellKnownSidType)
        {
            // A null domain SID is accepted for built-in and local well-known types such as these.
            var accessRule = new FileSystemAccessRule(new SecurityIdentifier(wellKnownSidType, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                AccessControlType.Allow);

            var ruleInherit = new FileSystemAccessRule(new SecurityIdentifier(wellKnownSidType, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow);

            SetAcl(fullPath, accessRule, ruleInherit);
        }
        
        private void RemoveAcl(string fullPath, WellKnownSidType wellKnownSidType, AccessControlType type = AccessControlType.Deny)
        {
            var accessRule = new FileSystemAccessRule(new SecurityIdentifier(wellKnownSidType, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                type);

            var ruleInherit = new FileSystemAccessRule(new SecurityIdentifier(wellKnownSidType, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                type);

            RemoveAcl(fullPath, accessRule, ruleInherit);
        }
        
        /// <summary>
        /// Reads the folder's current DACL, adds both rules and writes the whole DACL back.
        /// </summary>
        private void SetAcl(string fullPath, FileSystemAccessRule fileSystemAccessRule,FileSystemAccessRule fileSystemAccessRuleInherit)
        {
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(fileSystemAccessRule);
                dSecurity.AddAccessRule(fileSystemAccessRuleInherit);
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception)
            {
                // Rethrows unchanged, leaving the logging to the caller's per-principal catch.
                throw;
            }
        }
        
        private void RemoveAcl(string fullPath, FileSystemAccessRule fileSystemAccessRule,FileSystemAccessRule fileSystemAccessRuleInherit)
        {
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // RemoveAccessRuleAll matches on the principal and the Allow or Deny type, so
                // every such rule of that principal is removed, whatever its rights or flags.
                dSecurity.RemoveAccessRuleAll(fileSystemAccessRule);
                dSecurity.RemoveAccessRuleAll(fileSystemAccessRuleInherit);
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
