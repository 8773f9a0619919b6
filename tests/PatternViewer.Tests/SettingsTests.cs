/*
 * Round-trips the variable sets and saved searches through ConfigHelper's files. The constructor
 * points the shared ConfigHelper.Default at a fresh temporary folder by setting its private
 * dataDir field through reflection, so every read and write in a test lands there. Dispose deletes
 * that folder and its contents after each test. Both ConfigHelper.Default and the static
 * VariableSet.AllVariableSets are shared state that these tests change.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using PatternViewer.Helper;
using PatternViewer.Model;
using Xunit;

namespace PatternViewer.Tests
{
    // The settings files, written and read back through ConfigHelper in a temporary folder.
    public class SettingsTests : IDisposable
    {
        ConfigHelper config = ConfigHelper.Default;
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SettingsTests()
        {
            Directory.CreateDirectory(dir);
            typeof(ConfigHelper).GetField("dataDir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void VariablesStartWithTheBuiltInSetsAndReadBack()
        {
            // With an empty folder, the first read yields the two built-in sets and writes
            // Variables.xml.
            config.ReadVariables();
            Assert.Equal(new[] { VariableSet.DefaultId, "numbers" }, VariableSet.AllVariableSets.Select(s => s.Id));
            Assert.True(File.Exists(Path.Combine(dir, "Variables.xml")));

            VariableSet mine = new VariableSet() { Id = "mine", Name = "Mine" };
            Variable v = new Variable() { Selected = true };
            v.Exp.Type = Exp.ExpType.WildCard;
            v.Exp.Text = "id=*";
            mine.Variables.Add(v);
            VariableSet.AllVariableSets.Add(mine);
            config.SaveVariables();
            // Emptying the in-memory list makes the next read prove that the saved set came from
            // the file.
            VariableSet.AllVariableSets = new ObservableCollection<VariableSet>();

            config.ReadVariables();
            // The saved set follows the built-in ones.
            Assert.Equal(new[] { VariableSet.DefaultId, "numbers", "mine" }, VariableSet.AllVariableSets.Select(s => s.Id));
            Variable read = Assert.Single(VariableSet.GetVariableSet("mine").Variables);
            Assert.Equal("id=*", read.Exp.Text);
            Assert.Equal(Exp.ExpType.WildCard, read.Exp.Type);
            Assert.True(read.Selected);
            Assert.Equal(@"\d", VariableSet.GetVariableSet("numbers").Variables[0].Exp.Text);
        }

        [Fact]
        public void SearchesReadBackWithTheirParents()
        {
            // A fresh folder with no saved searches reads as an empty collection.
            Assert.Empty(config.ReadSearches());
            FindSet set = new FindSet() { Name = "set", Selected = true, ShareMarkerbar = true };
            Find child = new Find(set) { Selected = true };
            child.Exp.Text = "error";
            child.Exp.Type = Exp.ExpType.WildCard;
            set.Finds.Add(child);
            Find single = new Find() { SearchInAllColumns = false, ColumnId = "level", Background = "#FF505050" };
            single.Exp.Text = "warn";
            config.SaveSearches(new ObservableCollection<FindBase>() { set, single });

            ObservableCollection<FindBase> read = config.ReadSearches();
            FindSet readSet = Assert.IsType<FindSet>(read[0]);
            Find readChild = Assert.Single(readSet.Finds);
            Assert.Equal("error", readChild.Exp.Text);
            Assert.Equal(Exp.ExpType.WildCard, readChild.Exp.Type);
            // Reading links each child back to the set object created by the read, not to the one
            // that was saved.
            Assert.Same(readSet, readChild.Parent);
            Assert.True(readSet.ShareMarkerbar);
            // GetSelectedFindList returns the child, so its Selected flag survives the round trip
            // too.
            Assert.Same(readChild, Assert.Single(readSet.GetSelectedFindList()));
            Find f = Assert.IsType<Find>(read[1]);
            // No name was given to single, yet the name read back equals its expression text. The
            // Id assigned at construction is kept across the save.
            Assert.Equal(new object[] { "warn", "warn", single.Id, false, "level", "#FF505050" }, new object[] { f.Name, f.Exp.Text, f.Id, f.SearchInAllColumns, f.ColumnId, f.Background });
        }
    }
}
