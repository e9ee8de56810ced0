/*
 * Checks that the entity database merges the game data's ContainerNodes.xml with the XML and JSON
 * entity files of a loaded resource package, and answers name, child and property lookups across
 * them. Both kinds of file are written before Start, since the database is initialized during it.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.Animations.Entities;
using GalsaNia.GameCoreLib;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class EntityDatabaseTests : IDisposable
    {
        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void DatabaseAnswersFromTheContainerNodesAndThePackagesXmlAndJsonEntities()
        {
            // Overwrites the copied ContainerNodes.xml with a single hall node, id 10.
            File.WriteAllText(Path.Combine(_game.GameDataFolder, "root", "ContainerNodes.xml"),
                "<entities><entity id=\"10\" systemname=\"hall\" type=\"containernode\"><property key=\"Name\" value=\"Hall\" type=\"string\"/></entity></entities>");
            // wave, id 101, points to David, id 100, through its Owner reference, which makes it
            // his child of type animation.
            _game.AddPackageFile("david", "david.xml", "<export>"
                + "<entity id=\"100\" systemname=\"david\" type=\"actor\"><property key=\"Name\" value=\"David\" type=\"string\"/></entity>"
                + "<entity id=\"101\" systemname=\"david_wave\" type=\"animation\"><property key=\"Name\" value=\"wave\" type=\"string\"/>"
                + "<property key=\"Owner\" value=\"100\" type=\"EntityReference\"/></entity></export>");
            // The JSON event references 101, so it becomes a child of the wave animation with type
            // Event, taken from its RootTemplateName.
            _game.AddPackageFile("david", "events.json",
                "{\"Entities\":[{\"Id\":102,\"Name\":\"wave_step\",\"RootTemplateName\":\"Event\",\"Referencing\":[101],\"Properties\":[{\"Name\":\"Frame\",\"Value\":\"15\",\"Type\":\"int\"}]}]}");

            _game.Start();
            var entities = ServiceLocator.GetService<IEntityDatabase>();

            // Ids are accepted as strings as well as integers.
            Assert.Equal("Hall", entities.GetNameById("10"));
            Assert.Equal("David", entities.GetNameById(100));
            Assert.Equal(new[] { 101 }, entities.GetChildEntitiesOfType(100, "animation").Select(e => e.Id));
            Assert.Equal(new[] { "wave_step" }, entities.GetChildEntitiesOfType(101, "Event").Select(e => e.SystemName));
            Assert.Equal(15, entities.GetEntityById(102).GetIntProperty("Frame"));
            // An id that no file defines yields the text *UNKNOWN*.
            Assert.Equal("*UNKNOWN*", entities.GetNameById(999));
        }
    }
}
