/*
 * Registers a set of default folders in an XML settings file under the user's application data
 * folder. Install backs up the file, loads it, and finds or creates a filter element, creating a
 * parent element too if needed. It then replaces stale entries in the filter's value list with
 * freshly formatted ones, and strips the same folder paths from a second node's list before saving
 * over the original. The config path, folder list and format strings come from virtual methods, so
 * a subclass can redirect every step.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Diagnostics2;
using Errors;
using RecordModels;
using Resources;
using Text2;

namespace AutoImport
{
  internal class AutoImportInstaller : ParserFactories.IHandParser
  {
    #region Format Names
    protected virtual string GetEntryFormat() { return StringTable.GetString(53836); }
    protected virtual string GetDisplayName() { return StringTable.GetString(42314); }
    protected virtual string GetFolderSuffix() { return StringTable.GetString(53892); }
    #endregion

    /// <summary>
    /// Enabled unless the host reports application data missing.
    /// </summary>
    public virtual bool IsEnabled() { return !NortaZa.HostEnvironment.IsApplicationDataMissing(); }

    public virtual void Install()
    {
      Log2.Info(LogSource.GetCurrentMethod(), this, StringTable.GetString(53922) + GetDisplayName() + StringTable.GetString(53944));

      string homeFilePath = GetConfigPath();
      // A missing file is only logged; nothing is created, so Install changes nothing in that
      // case.
      if (!File.Exists(homeFilePath))
      {
        Log2.Warn(LogSource.GetCurrentMethod(), this, StringTable.GetString(53968) + homeFilePath + StringTable.GetString(54010));
        return;
      }

      string backupFilePath = homeFilePath + StringTable.GetString(54080);
      // File.Copy without overwrite throws if the target exists, so any earlier backup is deleted
      // first; the backup always holds this run's pre-edit contents.
      if (File.Exists(backupFilePath))
        File.Delete(backupFilePath);
      File.Copy(homeFilePath, backupFilePath);

      XmlDocument doc = new XmlDocument();
      doc.Load(homeFilePath);

      XmlNode filterNode = doc.SelectSingleNode(StringTable.GetString(54092));
      // The filter node is built only when absent, with a name attribute like the parent; an
      // existing one is reused as found.
      if (filterNode == null)
      {
        XmlNode downloadsNode = doc.SelectSingleNode(StringTable.GetString(54208));
        if (downloadsNode == null)
        {
          downloadsNode = doc.CreateNode(XmlNodeType.Element, StringTable.GetString(54262), string.Empty);

          XmlAttribute downloadsNameAttr = doc.CreateAttribute(StringTable.GetString(54280));
          downloadsNameAttr.Value = StringTable.GetString(54292);
          downloadsNode.Attributes.Append(downloadsNameAttr);

          doc.DocumentElement.AppendChild(downloadsNode);
        }

        filterNode = doc.CreateNode(XmlNodeType.Element, StringTable.GetString(41306), string.Empty);
        XmlAttribute filterNameAttr = doc.CreateAttribute(StringTable.GetString(54280));
        filterNameAttr.Value = StringTable.GetString(54308);
        filterNode.Attributes.Append(filterNameAttr);

        // Inserted as the parent's first child; on a childless parent, InsertBefore with a null
        // reference appends instead.
        downloadsNode.InsertBefore(filterNode, downloadsNode.FirstChild);
      }

      XmlAttribute filterValueAttr = filterNode.Attributes[StringTable.GetString(41268)];
      // A missing value attribute is created empty, so the check below yields an empty list rather
      // than failing.
      if (filterValueAttr == null)
      {
        filterValueAttr = doc.CreateAttribute(StringTable.GetString(41268));
        filterNode.Attributes.Append(filterValueAttr);
      }

      var oldValue = string.IsNullOrWhiteSpace(filterValueAttr.Value) ? new string[0] : filterValueAttr.Value.Split('|');

      var folders = GetDefaultFolders();

      // An entry counts as stale only when it contains both the Title and the Timestamp
      // text of the same default folder; stale entries are dropped so the fresh ones below replace
      // them.
      var staleFolders = (from autoImportFolder in oldValue
                             from autoImportFolderToAdd in folders
                             where PathUtils.Contains(autoImportFolder, autoImportFolderToAdd.Timestamp.ToString()) && PathUtils.Contains(autoImportFolder, autoImportFolderToAdd.Title)
                             select autoImportFolder).ToArray();

      // Except has set semantics, so besides dropping stale entries it also collapses duplicates:
      // with no stale entries, "a|b|a" becomes "a", "b".
      oldValue = oldValue.Except(staleFolders).ToArray();

      var autoImportFolders = (from x in folders
                               select string.Format(GetEntryFormat(), x.Title, x.Timestamp, GetFolderSuffix())).ToArray();

      // New entries go after the surviving old ones, keeping their order.
      oldValue = oldValue.Length > 0 ? oldValue.Concat(autoImportFolders).ToArray() : autoImportFolders;
      filterValueAttr.Value = string.Join(StringTable.GetString(54346), oldValue);

      XmlNode oldImportNode = doc.SelectSingleNode(StringTable.GetString(54352));
      if (oldImportNode != null)
      {
        XmlAttribute oldImportValueAttr = oldImportNode.Attributes[StringTable.GetString(41268)];
        if (oldImportValueAttr != null)
        {
          string[] existingOldFolders = oldImportValueAttr.Value.Split('|');

          // Here a match needs only the plain Title, compared ignoring case, unlike the stale
          // check above; Except again removes duplicates.
          var foldersToRemove = (from excludedFolder in existingOldFolders
                                 from autoImportFolderToAdd in folders
                                 where excludedFolder.Equals(autoImportFolderToAdd.Title, StringComparison.OrdinalIgnoreCase)
                                 select excludedFolder).ToArray();

          existingOldFolders = existingOldFolders.Except(foldersToRemove).ToArray();

          oldImportValueAttr.Value = string.Join(StringTable.GetString(54346), existingOldFolders);
        }
      }

      // Saving overwrites the original; the backup copy is left in place.
      doc.Save(homeFilePath);

      Log2.Info(LogSource.GetCurrentMethod(), this, GetDisplayName() + StringTable.GetString(54482));
    }

    protected virtual string GetConfigPath() { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.GetString(27836), StringTable.GetString(42978)); }

    protected virtual RecordMetadata[] GetDefaultFolders()
    {
      // Folder titles are rooted at the entry assembly's directory, so they change if the program
      // is run from elsewhere.
      var root = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

      return new[]
        {
          new RecordMetadata
          {
            Timestamp = 16L,
            Title = Path.Combine(root, StringTable.GetString(34598))
          },
          new RecordMetadata
          {
            Timestamp = 33554432L,
            Title = Path.Combine(root, StringTable.GetString(34628))
          }
        };
    }
  }
}
