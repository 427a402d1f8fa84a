/*
 * Tests slot storage on its own and in running games. Goods go into stockpiles and sledges, are
 * condensed and moved, kept to a store's restrictions, and re-homed when a save's slot layout no
 * longer matches. amounts reads the per-slot fill. start begins a game at the highest speed once
 * every resident holds a tool. destroyStartingGoods leaves only tools, so spawned goods are the
 * only ones to store. withSlots rewrites one entity's slot list in saved text. The last two tests
 * exercise StorageRestriction matching and TaskRef resolution with only the entity types or the
 * task manager set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// One amount per slot in slot order, empty slots giving 0; a stockpile shows eight.
        /// </summary>
        private static int[] amounts(SlotStorage storage)
        {
            return Enumerable.Range(0, storage.getSlotCount()).Select(i => storage.getSlot(i).getAmount()).ToArray();
        }

        [Fact]
        public void AStoreFillsPartlyFilledSlotsFirstCondensesOnRemovalCountsAndKeepsToItsRestrictions()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Structure stockpile = spawn<Structure>("stockpile");
                SlotStorage storage = stockpile.getSlotStorage();
                ResourceType meatType = type<ResourceType>("meat");
                List<Resource> meat = Enumerable.Range(0, 6).Select(i => spawn<Resource>("meat")).ToList();
                Resource wood = spawn<Resource>("wood");
                // meat[0] takes slot 0 and wood slot 1; the other five meat top up slot 0 to 4
                // before a new slot takes the last 2, giving [4, 1, 2, ...]; addItems returns the
                // 5 it added.
                Assert.True(storage.addItem(meat[0]) && storage.addItem(wood) && storage.addItems(meat.Skip(1).Cast<PhysicalEntity>().ToList(), SlotType.Resource) == 5);
                Assert.Equal(new[] { 4, 1, 2, 0, 0, 0, 0, 0 }, amounts(storage));
                // A stored entity is deactivated and parented to the store.
                Assert.True(!meat[5].isActive() && meat[5].getParent() == stockpile);

                // Two taken from the first meat slot leave 2 + 2, which merge into one slot.
                List<PhysicalEntity> taken = storage.removeItems(meatType, 2);
                Assert.Equal(new[] { 4, 1, 0, 0, 0, 0, 0, 0 }, amounts(storage));
                // Taken items are active again and have no parent.
                Assert.True(taken.All(e => e.isActive() && e.getParent() == null));
                // Four meat remain, all of it food; the one wood is the only heavy item.
                Assert.Equal((4, 4, 1), (storage.countOfType(meatType), storage.countOfType(EntityFlags.Food), storage.countOfType(EntityFlags.Heavy)));

                // Food and materials only; a material no longer allowed is refused.
                Assert.False(storage.addItem(spawn<Resource>("spear")));
                StorageRestriction materials = restriction("Materials");
                storage.setAllowedStore(materials, false);
                // With materials disallowed, stone cannot be stored and new wood is refused,
                // though the wood already stored stays.
                Assert.False(storage.canStoreEntity(type<ResourceType>("stone")) || storage.addItem(spawn<Resource>("wood")));
                storage.setAllowedStore(materials, true);
                Assert.True(storage.addItem(spawn<Resource>("wood")));
                // Allowed again, the new wood joins the wood slot: [4, 2, ...].
                Assert.Equal(new[] { 4, 2, 0, 0, 0, 0, 0, 0 }, amounts(storage));
            }
        }

        /// <summary>
        /// A new game at the highest speed once every resident holds a tool.
        /// </summary>
        private static void start(GameRunner game)
        {
            game.newGame();
            game.run(1, "0 key Alpha4");
            game.runUntil(() => all<Resident>().All(r => r.containsAny(EntityFlags.Tool)), 2000);
        }

        private static Structure stockpile()
        {
            // Single throws unless there is exactly one stockpile.
            return all<Structure>().Single(s => s.getStructureType().getId() == "stockpile");
        }

        /// <summary>
        /// Destroys every resource but the tools, so the goods a test spawns are the only ones.
        /// </summary>
        private static void destroyStartingGoods()
        {
            // Tools are spared so residents keep the ones start waited for.
            foreach (Resource goods in all<Resource>().Where(r => !r.hasAnyFlag(EntityFlags.Tool)))
            {
                EntityManager.CurrentInstance.destroyPhysicalEntity(goods);
            }
        }

        [Fact]
        public void ResidentsCarryTheStartingGoodsIntoTheStockpileCondensedAndLeaveWhatItRefusesOrHasNoRoomFor()
        {
            using (var game = new GameRunner())
            {
                start(game);
                SlotStorage storage = stockpile().getSlotStorage();
                // Nobody needs it, and the stockpile takes no tools.
                Resource spear = spawn<Resource>("spear");
                // Until it has no room for what lies around.
                Structure store = stockpile();
                // Waits until every resource is inside something or is one the stockpile will not
                // take.
                game.runUntil(() => storage.countResources() > 0 && all<Resource>().All(r => r.getParent() != null || !store.canStoreEntity(r.getPhysicalEntityType())), 3000);
                // 640 more frames let hauls already under way finish.
                game.run(64 * 10);
                Assert.True(storage.countResources() >= 28);
                foreach (string id in new[] { "meat", "wood", "stone" })
                {
                    // Condensing leaves at most one partly filled slot for each type.
                    Assert.True(Enumerable.Range(0, 8).Count(i => storage.getSlot(i).getEntityType() == type<EntityType>(id) && !storage.getSlot(i).isFull()) <= 1);
                }
                Assert.All(all<Resident>(), r => Assert.Null(r.getSlotStorage().getFirstItem()));
                Assert.True(spear.isActive() && spear.getParent() == null);
                game.run(2, "0 key F1");
                // F1 shows the stock panel; the last entry drawn with each tooltip holds the
                // current count.
                Assert.Equal(new[] { "10", "30", "30" }, new[] { "Meat", "Wood", "Stone" }.Select(t => GUI.Drawn.Last(r => r.Tooltip == t).Text));
            }
        }

        [Fact]
        public void ASelectedResidentSentToTheSledgePullsItOnItsRopeAndHaulsGoodsOnItToTheStockpile()
        {
            using (var game = new GameRunner())
            {
                start(game);
                Transport sledge = all<Transport>().Single();
                // Away from the goods piled at the start, which would be in front of it.
                sledge.setPosition(GameUtil.floorPosition(sledge.getPosition() + new Vector3(0f, 0f, -12f)));
                List<Resident> residents = all<Resident>();
                Resident puller = residents[0];
                // The others' rules paused: the puller alone hauls, so the stockpile has room.
                residents.Skip(1).ToList().ForEach(r => r.setIdle(AnimationType.Count, 1000f));
                Selection.CurrentInstance.select(puller);
                game.clickOn(sledge);
                // Clicking the sledge with the puller selected sends it to take the rope.
                game.runUntil(() => sledge.getAttachedHuman() == puller, 2000);
                // Pulled already: a click on it selects it.
                Selection.CurrentInstance.select(residents[1]);
                game.clickOn(sledge);
                Assert.Same(sledge, Selection.CurrentInstance.getSelected());

                game.runUntil(() => sledge.getSlotStorage().countResources() >= 2, 2000);
                // Pulling the sledge slows its puller.
                Assert.True(puller.getMoveSpeedFactor() < 1f);
                Assert.Contains(sledge.getGameObject().getObjectsWithTextTag("ResourceAnchor"), a => a.transform.childCount > 0);
                LineRenderer rope = sledge.getGameObject().GetComponentsInChildren<LineRenderer>().Single();
                // The rope's second point is at the puller's position.
                Assert.Equal(puller.getPosition(), rope.GetPosition(1));
                Structure store = stockpile();
                int stored = store.getSlotStorage().countResources();
                // It keeps behind its puller at its pull distance, give or take a step.
                float farthest = 0f;
                // The farthest gap between sledge and puller is tracked every frame until the
                // sledge is empty.
                game.runUntil(() =>
                {
                    farthest = Mathf.Max(farthest, Vector3.Distance(sledge.getPosition(), puller.getPosition()));
                    return sledge.getSlotStorage().countResources() == 0;
                }, 4000);
                Assert.InRange(farthest, sledge.getPullDistance() - 0.01f, sledge.getPullDistance() + 0.6f);
                Assert.True(store.getSlotStorage().countResources() > stored);
                Assert.DoesNotContain(sledge.getGameObject().getObjectsWithTextTag("ResourceAnchor"), a => a.transform.childCount > 0);
            }
        }

        [Fact]
        public void DeleteRecyclesTheSelectedSledgeLettingItsPullerGoAndOneNobodyLeadsBreaksDownWhenWornOut()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Transport sledge = all<Transport>().Single();
                // A built sledge has recycle as its only context action.
                ContextAction recycle = sledge.getContextActions().Single();
                Assert.Equal((ContextActionType.Recycle, GameAction.Remove, ContextActionFlags.RequiresPlayerTeam), (recycle.getType(), recycle.getGameAction(), recycle.getFlags()));
                Resident puller = all<Resident>()[0];
                sledge.attachHuman(puller);
                Selection.CurrentInstance.select(sledge);
                // Delete at frame 0 recycles the selected sledge: it is destroyed, its puller
                // detached and the selection cleared.
                game.run(2, "0 key Delete");
                Assert.True(sledge.isDestroyed() && puller.getAttachedTo() == null);
                Assert.Null(Selection.CurrentInstance.getSelected());

                sledge = spawn<Transport>("sledge");
                // A freshly spawned sledge is unbuilt, so it offers construction actions instead.
                Assert.Equal(new[] { ContextActionType.CancelConstruction, ContextActionType.PriorityUp }, sledge.getContextActions().Select(a => a.getType()));
                sledge.setBuilt();
                sledge.attachHuman(puller);
                sledge.getCondition().set(0f);
                game.run(64);
                // At zero condition it survives while someone pulls it, and breaks down within 64
                // frames once let go.
                Assert.False(sledge.isDestroyed());
                sledge.detachAll();
                game.run(64);
                Assert.True(sledge.isDestroyed());
                Assert.Contains(MessageLog.CurrentInstance.getMessages(), m => m.Text == "Sledge has broken down");
            }
        }

        [Fact]
        public void ARecycledLoadedSledgePutsItsGoodsDownWhereItStoodAndResidentsStoreThem()
        {
            using (var game = new GameRunner())
            {
                start(game);
                // The starting goods are used up, so the stockpile has room for the cargo.
                destroyStartingGoods();
                Transport sledge = all<Transport>().Single();
                List<Resource> cargo = new List<Resource> { spawn<Resource>("wood"), spawn<Resource>("stone") };
                cargo.ForEach(r => sledge.getSlotStorage().addItem(r));
                Selection.CurrentInstance.select(sledge);
                // Paused, so that nobody standing by takes the goods before they are seen.
                game.run(2, "0 key Space", "1 key Delete");
                Assert.True(sledge.isDestroyed());
                Assert.All(cargo, r => Assert.True(r.isActive() && r.getParent() == null && r.getPosition() == sledge.getPosition()));
                // The highest speed, under which residents carry the cargo to the stockpile.
                game.run(1, "0 key Alpha4");
                game.runUntil(() => cargo.All(r => r.getParent() == stockpile()), 3000);
            }
        }

        [Fact]
        public void ASaveWhoseSlotCountsChangedReHomesTheItemsAndPutsWhatNoLongerFitsOnTheMap()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Structure stockpile = spawn<Structure>("stockpile");
                List<Resource> meat = Enumerable.Range(0, 5).Select(i => spawn<Resource>("meat")).ToList();
                meat.ForEach(m => stockpile.getSlotStorage().addItem(m));
                Structure hut = all<Structure>().First(s => s.getEntityType().getId() == "hut");
                List<Resident> residents = all<Resident>();
                residents.Take(2).ToList().ForEach(r => hut.getSlotStorage().addItem(r));
                Resource spear = spawn<Resource>("spear");
                residents[3].getSlotStorage().addItem(spear);
                game.quickSave("quick1");

                // The save holds one meat a slot, and a third slot in the hut.
                string path = savePath("quick1.sav");
                string text = saveText("quick1.sav");
                text = withSlots(text, "stockpile", meat.Select(m => m.getId()).ToArray());
                text = withSlots(text, "hut", residents.Take(3).Select(r => r.getId()).ToArray());
                // The edited text is compressed again, as the game reads saves.
                File.WriteAllBytes(path, Util.compressData(Encoding.UTF8.GetBytes(text)));
                game.click("Quit to the title screen");
                game.toTitle();
                game.loadFromTitle("quick1");
                Assert.False(ErrorManager.hasErrorOcurred(), string.Join("\n", GameRunner.screen()));

                Func<Entity, PhysicalEntity> loaded = e => (PhysicalEntity)EntityManager.CurrentInstance.findEntity(e.getId());
                stockpile = (Structure)loaded(stockpile);
                // The five single-meat slots are re-homed into the loaded layout, giving [4, 1,
                // ...].
                Assert.Equal(new[] { 4, 1, 0, 0, 0, 0, 0, 0 }, amounts(stockpile.getSlotStorage()));
                Assert.All(meat, m => Assert.Same(stockpile, loaded(m).getParent()));
                // The hut's two slots each take one resident; the third resident no longer fits.
                Assert.Equal(new[] { 1, 1 }, amounts(loaded(hut).getSlotStorage()));
                PhysicalEntity outside = loaded(residents[2]);
                // Whatever no longer fits goes onto the map, active, unparented and idle.
                Assert.True(outside.isActive() && outside.getParent() == null && ((Resident)outside).isIdle());
                // An unchanged store keeps its items' back references too.
                Assert.Same(loaded(residents[3]), loaded(spear).getParent());
            }
        }

        private static string withSlots(string text, string typeId, int[] ids)
        {
            // The first "slots = [" after the given entity_type is replaced; if the type is
            // missing, IndexOf returns -1 and the second search throws.
            int start = text.IndexOf("slots = [", text.IndexOf("entity_type = \"" + typeId + "\""));
            // Keeps everything from the first ']' after the list start, so the old list must hold
            // no ']'; ids {7, 8} give slots = [ { entities = "7" } { entities = "8" } ].
            return text.Substring(0, start) + "slots = [ " + string.Join(" ", ids.Select(id => "{ entities = \"" + id + "\" }")) + text.Substring(text.IndexOf(']', start));
        }

        [Fact]
        public void AClickOnADeadAnimalMakesOneButcherTaskWhoseMeatIsCountedProducedAndStored()
        {
            using (var game = new GameRunner())
            {
                start(game);
                // The starting goods are used up, so the meat is the only thing to store.
                destroyStartingGoods();
                Animal goat = spawn<Animal>("wild_goat");
                // Moved 8 units along x, away from where it spawned.
                goat.setPosition(goat.getPosition() + new Vector3(8f, 0f, 0f));
                goat.kill(DeathType.Combat);
                ResourceType meatType = type<ResourceType>("meat");
                int produced = KnowledgeManager.CurrentInstance.getProducedResourceCount(meatType);
                Selection.CurrentInstance.select(all<Resident>().First(r => r.hasTool(ResourceAttribute.Butchering, false)));
                game.clickOn(goat);
                // Two clicks still make a single task: id 1 exists and id 2 does not.
                game.clickOn(goat);
                Assert.IsType<TaskButcher>(TaskManager.CurrentInstance.findById(1));
                Assert.Null(TaskManager.CurrentInstance.findById(2));

                game.runUntil(() => goat.isDestroyed(), 2000);
                Resource meat = all<Resource>().Single(r => r.getResourceType() == meatType);
                game.runUntil(() => meat.getParent() == stockpile(), 2000);
                game.run(2, "0 key F1");
                Assert.Equal("1", GUI.Drawn.Last(r => r.Tooltip == "Meat").Text);
                // Butchering also raises the produced-meat count by one.
                Assert.Equal(produced + 1, KnowledgeManager.CurrentInstance.getProducedResourceCount(meatType));
            }
        }

        private static StorageRestriction restriction(string text)
        {
            StorageRestriction storageRestriction = new StorageRestriction();
            storageRestriction.fromString(text);
            return storageRestriction;
        }

        [Fact]
        public void AStorageRestrictionIsACategoryOrATypeAndMatchesOnlyItsOwnForm()
        {
            // The engine is reset and entity types loaded so the type lookups resolve; the types
            // are destroyed at the end.
            EngineHost.reset();
            new EntityTypeManager().load();
            // "Food" is a category and "meat" a type id, and toString gives back each form.
            StorageRestriction food = restriction("Food"), meat = restriction("meat");
            ResourceType meatType = type<ResourceType>("meat"), knifeType = type<ResourceType>("knife");
            Assert.Equal(("Food", "meat"), (food.toString(), meat.toString()));
            Assert.True(food.isAllowed(meatType) && meat.isAllowed(meatType) && food.matches(meatType) && meat.matches(meatType));
            Assert.False(food.isAllowed(knifeType) || meat.isAllowed(knifeType) || food.isAllowed(type<AnimalType>("goat")) || food.matches(knifeType) || meat.matches(knifeType));
            Assert.True(food.matches(restriction("Food")) && meat.matches(restriction("meat")));
            // A restriction matches only a restriction of its own form and value.
            Assert.False(food.matches(meat) || meat.matches(food) || food.matches(restriction("Tools")) || meat.matches(restriction("knife")));
            EntityTypeManager.CurrentInstance.destroy();
        }

        [Fact]
        public void ATaskRefResolvesItsSavedIdAndForgetsAnEndedOrUnknownTask()
        {
            EngineHost.reset();
            TaskManager tasks = new TaskManager();
            DawnOfMan.Task task = tasks.createEntityTask<TaskButcher>(null);
            TaskRef loaded = new TaskRef();
            loaded.fromString(new TaskRef(task).toString());
            Assert.Same(task, loaded.Value);
            TaskRef unknown = new TaskRef();
            // An unknown id resolves to null and writes as "0".
            unknown.fromString("99");
            Assert.Null(unknown.Value);
            Assert.Equal("0", unknown.toString());
            task.destroy();
            // Once its task is destroyed, a resolved ref gives null and writes "0".
            Assert.Null(loaded.Value);
            Assert.Equal("0", loaded.toString());
            // Text that is not a number throws.
            Assert.Throws<Exception>(() => loaded.fromString("x"));
            tasks.destroy();
        }
    }
}
