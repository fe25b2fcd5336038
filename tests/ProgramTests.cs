/*
 * Run FbAliasChange.exe in-process against a temporary registry and instance folder, then check
 * the aliases.conf it leaves behind, read as Windows-1251. Run must store the folder as
 * DefaultInstance before each execution.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace FbAliasChange.Tests
{
  public class ProgramTests
  {
    static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

    static ProgramTests()
    {
      // Mono reads its registry from files under this path, so writes land in a fresh temp folder
      // that is set once before any test runs.
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
    }

    static string NewFolder()
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(path);
      return path;
    }

    static int Run(string instance, params string[] args)
    {
      Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Firebird Project\Firebird Server\Instances")
        .SetValue("DefaultInstance", instance);
      return AppDomain.CurrentDomain.ExecuteAssembly(
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FbAliasChange.exe"), args);
    }

    [Fact]
    public void ReplacesExistingAliasAndAppendsMissingOne()
    {
      var instance = NewFolder();
      var file = Path.Combine(instance, "aliases.conf");
      File.WriteAllLines(file, new[] { "shopdb = /old/s.fdb", "shopdb2 = /keep/s2.fdb", "base = /данные/b.fdb" }, Cp1251);

      // The alias "shop" becomes "shopdb": only that exact line changes, "shopdb2" stays, and a
      // missing alias is appended. Exit code 1 follows each write.
      Assert.Equal(1, Run(instance, "shop", "/new/s.fdb"));
      Assert.Equal(1, Run(instance, "stock", "/new/t.fdb"));

      Assert.Equal(new[] { "shopdb = /new/s.fdb", "shopdb2 = /keep/s2.fdb", "base = /данные/b.fdb", "stockdb = /new/t.fdb" },
        File.ReadAllLines(file, Cp1251));
    }

    [Fact]
    public void MissingAliasesFileGivesZeroAndWritesNothing()
    {
      var instance = NewFolder();

      Assert.Equal(0, Run(instance, "shop", "/new/s.fdb"));
      Assert.False(File.Exists(Path.Combine(instance, "aliases.conf")));
    }
  }
}
