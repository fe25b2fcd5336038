/*
 * Finds the default Firebird instance through the registry, then rewrites its aliases.conf so that
 * the alias args[0] plus "db" points to args[1]. Returns 1 once saved, or 0 if the key, directory
 * or file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace FbAliasChange
{
  class Program
  {
    static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        return (0);
      }
      RegistryKey key;
      try
      {
        key =
          Registry.LocalMachine.OpenSubKey("SOFTWARE\\Firebird Project\\Firebird Server\\Instances");
      }
      catch (Exception)
      {
        return (0);
      }
      // A missing key gives null rather than an exception, so both cases return 0.
      if (key == null)
      {
        return (0);
      }
      var instancePath = (string)key.GetValue("DefaultInstance");
      key.Close();
      if (string.IsNullOrEmpty(instancePath))
      {
        return (0);
      }
      var di = new DirectoryInfo(instancePath);
      if (!di.Exists)
      {
        return (0);
      }
      var fi = new FileInfo(Path.Combine(di.FullName, "aliases.conf"));
      if (!fi.Exists)
      {
        return (0);
      }
      var content = File.ReadAllLines(fi.FullName, Encoding.GetEncoding(1251));
      var newContent = new List<string>();
      var aliasFound = false;
      foreach (var lineText in content)
      {
        // For args "shop" and "D:\s.fdb", the line "shopdb = old" becomes "shopdb = D:\s.fdb"; only
        // the line whose alias name, trimmed, is exactly that is replaced.
        if (lineText.Split('=')[0].Trim() == args[0] + "db")
        {
          newContent.Add(args[0] + "db = " + args[1]);
          aliasFound = true;
        }
        else
        {
          newContent.Add(lineText);
        }
      }
      if (!aliasFound)
      {
        newContent.Add(args[0] + "db = " + args[1]);
      }
      if (newContent.Count > 0)
      {
        content = new string[newContent.Count];
        newContent.CopyTo(content);
        File.WriteAllLines(fi.FullName, content, Encoding.GetEncoding(1251));
      }
      return (1);
    }
  }
}
