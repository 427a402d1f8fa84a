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
                Assert.True(storage.addItem(meat[0]) && storage.addItem(wood) && storage.addItems(meat.Skip(1).Cast<PhysicalEntity>().ToList(), SlotType.Resource) == 5);
                Assert.Equal(new[] { 4, 1, 2, 0, 0, 0, 0, 0 }, amounts(storage));
                Assert.True(!meat[5].isActive() && meat[5].getParent() == stockpile);

                // Two taken from the first meat slot leave 2 + 2, which merge into one slot.
                List<PhysicalEntity> taken = storage.removeItems(meatType, 2);
                Assert.Equal(new[] { 4, 1, 0, 0, 0, 0, 0, 0 }, amounts(storage));
                Assert.True(taken.All(e => e.isActive() && e.getParent() == null));
                ((Resource)storage.getSlot(0).getEntity(0)).setLocked(true);
                Assert.Equal((4, 4, 1), (storage.countOfType(meatType), storage.countOfType(EntityFlags.Food), storage.countOfType(EntityFlags.Heavy)));
                // The first item's lock stands for its slot; the locked list counts items one by one.
                Assert.Equal((4, 0), (storage.countOfTypeWithLockedState(meatType, true), storage.countOfTypeWithLockedState(meatType, false)));
                Assert.Equal((1, 3), (storage.findLockedStateResources(true).getAmount(meatType), storage.findLockedStateResources(false).getAmount(meatType)));

                // Food and materials only; a material no longer allowed is refused.
                Assert.False(storage.addItem(spawn<Resource>("spear")));
                StorageRestriction materials = restriction("Materials");
                storage.setAllowedStore(materials, false);
                Assert.False(storage.canStoreEntity(type<ResourceType>("stone")) || storage.addItem(spawn<Resource>("wood")));
                storage.setAllowedStore(materials, true);
                Assert.True(storage.addItem(spawn<Resource>("wood")));
                Assert.Equal(new[] { 4, 2, 0, 0, 0, 0, 0, 0 }, amounts(storage));
            }
        }

        [Fact]
        public void ATransportFollowsItsPullerOnARopeShowsItsCargoAndSlowsWithLoad()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Transport sledge = spawn<Transport>("sledge");
                sledge.setBuilt();
                Resident puller = all<Resident>()[0];
                sledge.attachHuman(puller);
                Assert.Equal(2.5f, sledge.getPullDistance());
                puller.moveTo(puller.getPosition() + new Vector3(20f, 0f, 0f));
                game.runUntil(() => !puller.isMoving(), 2000);
                Assert.Equal(2.5f, Vector3.Distance(sledge.getPosition(), puller.getPosition()), 3);
                LineRenderer rope = sledge.getGameObject().GetComponentsInChildren<LineRenderer>().Single();
                Assert.Equal(puller.getPosition(), rope.GetPosition(1));
                Assert.Equal(sledge.getGameObject().getObjectWithTextTag("RopeAnchor").transform.position, rope.GetPosition(0));

                // Cargo shows on the resource anchors; a heavy item weighs twice.
                Assert.Equal(1f, puller.getMoveSpeedFactor());
                sledge.getSlotStorage().addItem(spawn<Resource>("meat"));
                sledge.getSlotStorage().addItem(spawn<Resource>("wood"));
                sledge.updateProps();
                Assert.Equal(new[] { "meat(Clone)", "wood(Clone)", "", "" }, sledge.getGameObject().getObjectsWithTextTag("ResourceAnchor").Select(a => string.Join(",", a.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name))));
                Assert.Equal(0.8125f, puller.getMoveSpeedFactor(), 4);
                sledge.detachAll();
                sledge.attach(spawn<Animal>("goat"));
                Assert.Equal(1.0625f, sledge.calculateSpeedFactor(), 4);
            }
        }

        [Fact]
        public void AWornOutTransportNobodyLeadsBreaksDownAndItOffersItsActions()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                Transport sledge = spawn<Transport>("sledge");
                Assert.Equal(new[] { ContextActionType.CancelConstruction, ContextActionType.PriorityUp }, sledge.getContextActions().Select(a => a.getType()));
                sledge.setBuilt();
                ContextAction recycle = sledge.getContextActions().Single();
                Assert.Equal((ContextActionType.Recycle, GameAction.Remove, ContextActionFlags.RequiresPlayerTeam), (recycle.getType(), recycle.getGameAction(), recycle.getFlags()));

                Resident puller = all<Resident>()[0];
                sledge.attachHuman(puller);
                sledge.getCondition().set(0f);
                game.run(64);
                Assert.False(sledge.isDestroyed());
                sledge.detachAll();
                game.run(64);
                Assert.True(sledge.isDestroyed());
                Assert.Contains(MessageLog.CurrentInstance.getMessages(), m => m.Text == "Sledge has broken down");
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
                game.run(2, "0 key F9");
                game.runUntil(() => GameRunner.shows("Game saved: quick1"), 100);

                // The save holds one meat a slot, and a third slot in the hut.
                string path = savePath("quick1.sav");
                string text = saveText("quick1.sav");
                text = withSlots(text, "stockpile", meat.Select(m => m.getId()).ToArray());
                text = withSlots(text, "hut", residents.Take(3).Select(r => r.getId()).ToArray());
                File.WriteAllBytes(path, Util.compressData(Encoding.UTF8.GetBytes(text)));
                game.click("Quit to the title screen");
                game.toTitle();
                game.loadFromTitle("quick1");
                Assert.False(ErrorManager.hasErrorOcurred(), string.Join("\n", GameRunner.screen()));

                Func<Entity, PhysicalEntity> loaded = e => (PhysicalEntity)EntityManager.CurrentInstance.findEntity(e.getId());
                stockpile = (Structure)loaded(stockpile);
                Assert.Equal(new[] { 4, 1, 0, 0, 0, 0, 0, 0 }, amounts(stockpile.getSlotStorage()));
                Assert.All(meat, m => Assert.Same(stockpile, loaded(m).getParent()));
                Assert.Equal(new[] { 1, 1 }, amounts(loaded(hut).getSlotStorage()));
                PhysicalEntity outside = loaded(residents[2]);
                Assert.True(outside.isActive() && outside.getParent() == null && ((Resident)outside).isIdle());
                // An unchanged store keeps its items' back references too.
                Assert.Same(loaded(residents[3]), loaded(spear).getParent());
            }
        }

        private static string withSlots(string text, string typeId, int[] ids)
        {
            int start = text.IndexOf("slots = [", text.IndexOf("entity_type = \"" + typeId + "\""));
            return text.Substring(0, start) + "slots = [ " + string.Join(" ", ids.Select(id => "{ entities = \"" + id + "\" }")) + text.Substring(text.IndexOf(']', start));
        }

        private class TaskGather : DawnOfMan.Task
        {
            public override int getMaxPerformers()
            {
                return 4;
            }

            public override void update(float timeStep)
            {
            }
        }

        [Fact]
        public void OrderingAButcheryMakesOneTaskInPlaceOfOthersAndHandsItToIdleResidentsWithTools()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                TaskManager tasks = TaskManager.CurrentInstance;
                List<Resident> residents = all<Resident>();
                residents.Take(3).ToList().ForEach(r => r.getSlotStorage().addItem(spawn<Resource>("knife")));
                Animal goat = spawn<Animal>("wild_goat");
                goat.kill(DeathType.Combat);
                DawnOfMan.Task gather = tasks.createEntityTask<TaskGather>(goat);
                residents.Take(4).ToList().ForEach(r => r.setTask(gather));

                // The player orders it: a selected resident, then a click on the dead animal.
                goat.setPosition(goat.getPosition() + new Vector3(8f, 0f, 0f));
                Selection.CurrentInstance.select(residents[3]);
                game.clickOn(goat);
                Assert.Same(residents[3], Selection.CurrentInstance.getSelected());
                Assert.IsType<TaskButcher>(residents[0].getTask());
                residents[3].addButcherTask(goat);
                Assert.True(gather.isDestroyed());
                DawnOfMan.Task butcher = residents[0].getTask();
                Assert.IsType<TaskButcher>(butcher);
                Func<int[]> targets = () => residents.Select(r => r.getTask() == null ? 0 : r.getTask().getTarget().getId()).ToArray();
                Assert.Equal(new[] { goat.getId(), goat.getId(), 0, 0, 0 }, targets());
                Assert.Equal(new[] { residents[0], residents[1] }, Enumerable.Range(0, butcher.getPerformers().Count).Select(i => butcher.getPerformers()[i]));

                // With no task to take performers from, the next tick hands it to idle residents with tools.
                Animal other = spawn<Animal>("wild_goat");
                other.kill(DeathType.Combat);
                residents[4].addButcherTask(other);
                tasks.tick(1f);
                Assert.Equal(new[] { goat.getId(), goat.getId(), other.getId(), 0, 0 }, targets());
                game.runUntil(() => goat.isDestroyed() && other.isDestroyed(), 2000);
                Assert.Equal(2, all<Resource>().Count(r => r.getResourceType().getId() == "meat" && (r.getPosition() == goat.getPosition() || r.getPosition() == other.getPosition())));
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
            EngineHost.reset();
            new EntityTypeManager().load();
            StorageRestriction food = restriction("Food"), meat = restriction("meat");
            ResourceType meatType = type<ResourceType>("meat"), knifeType = type<ResourceType>("knife");
            Assert.Equal(("Food", "meat"), (food.toString(), meat.toString()));
            Assert.True(food.isAllowed(meatType) && meat.isAllowed(meatType) && food.matches(meatType) && meat.matches(meatType));
            Assert.False(food.isAllowed(knifeType) || meat.isAllowed(knifeType) || food.isAllowed(type<AnimalType>("goat")) || food.matches(knifeType) || meat.matches(knifeType));
            Assert.True(food.matches(restriction("Food")) && meat.matches(restriction("meat")));
            Assert.False(food.matches(meat) || meat.matches(food) || food.matches(restriction("Tools")) || meat.matches(restriction("knife")));
            EntityTypeManager.CurrentInstance.destroy();
        }

        [Fact]
        public void ATaskRefResolvesItsSavedIdAndForgetsAnEndedOrUnknownTask()
        {
            EngineHost.reset();
            TaskManager tasks = new TaskManager();
            DawnOfMan.Task task = tasks.createEntityTask<TaskGather>(null);
            TaskRef loaded = new TaskRef();
            loaded.fromString(new TaskRef(task).toString());
            Assert.Same(task, loaded.Value);
            TaskRef unknown = new TaskRef();
            unknown.fromString("99");
            Assert.Null(unknown.Value);
            Assert.Equal("0", unknown.toString());
            task.destroy();
            Assert.Null(loaded.Value);
            Assert.Equal("0", loaded.toString());
            Assert.Throws<Exception>(() => loaded.fromString("x"));
            tasks.destroy();
        }

        private class Holder
        {
            public StructureMoraleCooldown Cooldown;
        }

        [Fact]
        public void AMoraleRestoreCooldownCountsDownAndIsSavedOnOneLine()
        {
            EngineHost.reset();
            new EntityTypeManager().load();
            Holder holder = new Holder { Cooldown = new StructureMoraleCooldown(type<StructureType>("totem")) };
            Assert.False(holder.Cooldown.update(300f));
            string text = saved(holder);
            Assert.Contains("cooldown = { structure_type = \"totem\" cooldown = 60 }", text);
            Holder loaded = new Holder { Cooldown = new StructureMoraleCooldown() };
            Deserializer.deserializeData(Encoding.UTF8.GetBytes(text), "test", loaded);
            Assert.Same(type<StructureType>("totem"), loaded.Cooldown.getStructureType());
            Assert.True(loaded.Cooldown.update(60f));
            EntityTypeManager.CurrentInstance.destroy();
        }
    }
}
