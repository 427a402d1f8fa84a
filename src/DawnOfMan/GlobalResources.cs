/*
 * Loads the game's shared textures, prefabs and materials into arrays indexed by enum value and
 * hands them out through static getters. init fills every slot, building each resource path from a
 * folder prefix plus the enum name; until it runs, every slot is null. Icon-like textures are kept
 * in pairs of arrays: the loaded original, and a cached copy scaled by
 * GuiConstants.getAdjustedSize, which getResizedTexture rebuilds lazily whenever the adjusted size
 * changes. Warning signs, images, models, particles and materials are returned exactly as loaded.
 */
using System;
using MeldeMex;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DawnOfMan {
    public static class GlobalResources {
        private const int IconSize = 48;

        /// <summary>
        /// Each texture category has an original array filled by init and a resized array filled on
        /// demand by getResizedTexture. Both arrays are sized by the enum's Count member, so an
        /// enum value's integer is its slot index.
        /// </summary>
        private static Texture2D[] mOriginalIcons = new Texture2D[(int) Icon.Count];
        private static Texture2D[] mResizedIcons = new Texture2D[(int) Icon.Count];

        private static Texture2D[] mOriginalTaskMarkers = new Texture2D[(int) TaskMarker.Count];
        private static Texture2D[] mResizedTaskMarkers = new Texture2D[(int) TaskMarker.Count];

        /// <summary>
        /// Task icons share TaskMarker indices with the task markers: slot i holds the icon loaded
        /// alongside marker i.
        /// </summary>
        private static Texture2D[] mOriginalTaskIcons = new Texture2D[(int) TaskMarker.Count];
        private static Texture2D[] mResizedTaskIcons = new Texture2D[(int) TaskMarker.Count];

        private static Texture2D[] mOriginalContextIcons = new Texture2D[(int) ContextActionType.Count];
        private static Texture2D[] mResizedContextIcons = new Texture2D[(int) ContextActionType.Count];

        private static Texture2D[] mOriginalSubCategoryIcons = new Texture2D[(int) SubCategory.Count];
        private static Texture2D[] mResizedSubCategoryIcons = new Texture2D[(int) SubCategory.Count];

        private static Texture2D[] mOriginalSuperCategoryIcons = new Texture2D[(int) SuperCategory.Count];
        private static Texture2D[] mResizedSuperCategoryIcons = new Texture2D[(int) SuperCategory.Count];

        private static Texture2D[] mOriginalUiImages = new Texture2D[(int) UiImage.Count];
        private static Texture2D[] mResizedUiImages = new Texture2D[(int) UiImage.Count];

        private static Texture2D[] mOriginalBuildableCategoryIcons = new Texture2D[(int) BuildableCategory.Count];
        private static Texture2D[] mResizedBuildableCategoryIcons = new Texture2D[(int)BuildableCategory.Count];

        /// <summary>
        /// The remaining arrays have no resized twin, and their getters return the loaded asset
        /// directly.
        /// </summary>
        private static GameObject[] mParticles = new GameObject[(int)GlobalParticles.Count];

        private static GameObject[] mModels = new GameObject[(int)GlobalModel.Count];

        private static Texture2D[] mWarningSigns = new Texture2D[(int)WarningSign.Count];

        private static Material[] mMaterials = new Material[(int) GlobalMaterial.Count];

        private static Texture2D[] mImages = new Texture2D[(int) GlobalImage.Count];

        /// <summary>
        /// Must run before any getter is used. Each loop walks an enum from 0 up to, but not
        /// including, Count, so every value below Count gets a load attempt and Count itself is
        /// never loaded. Texture paths pass the enum name through Util.camelCaseToLowerCase, while
        /// particle, model and material paths use ToString unchanged.
        /// </summary>
        public static void init() {
            for (int i = 0; i < (int) Icon.Count; ++i) {
                Icon icon = (Icon) i;
                loadIcon(icon, "Main/Icons/icon_" + Util.camelCaseToLowerCase(icon.ToString()));
            }

            for (int i = 0; i < (int) TaskMarker.Count; ++i) {
                TaskMarker marker = (TaskMarker) i;
                loadTaskMarkerIcon(marker, "Main/TaskMarkers/marker_" + Util.camelCaseToLowerCase(marker.ToString()));
            }

            for (int i = 0; i < (int) SubCategory.Count; ++i) {
                SubCategory category = (SubCategory) i;
                loadSubCategoryIcon(category,
                    "Main/Icons/icon_sub_category_" + Util.camelCaseToLowerCase(category.ToString()));
            }

            for (int i = 0; i < (int) SuperCategory.Count; ++i) {
                SuperCategory category = (SuperCategory) i;
                loadSuperCategoryIcon(category,
                    "Main/Icons/icon_super_category_" + Util.camelCaseToLowerCase(category.ToString()));
            }

            for (int i = 0; i < (int) ContextActionType.Count; ++i) {
                ContextActionType action = (ContextActionType) i;
                loadContextIcon(action,
                    "Main/Icons/icon_context_action_" + Util.camelCaseToLowerCase(action.ToString()));
            }

            for (int i = 0; i < (int) UiImage.Count; ++i) {
                UiImage image = (UiImage) i;
                loadUiImage(image, "Gui/Textures/" + Util.camelCaseToLowerCase(image.ToString()));
            }

            for (int i = 0; i < (int)WarningSign.Count; ++i) {
                var warningSign = (WarningSign)i;
                addWarningSign(warningSign, "Main/WarningSigns/warning_" + Util.camelCaseToLowerCase(warningSign.ToString()));
            }

            for (int i = 0; i < (int)BuildableCategory.Count; ++i) {
                var structureCategory = (BuildableCategory)i;
                addBuildableCategoryIcon(structureCategory, "Main/Icons/icon_buildable_category_" + Util.camelCaseToLowerCase(structureCategory.ToString()));
            }

            for (int i = 0; i < (int)GlobalParticles.Count; ++i) {
                var particle = (GlobalParticles)i;
                // The name appears twice, as a folder and in the prefab name: a value named Smoke
                // gives Main/Particles/Smoke/PrefabParticlesSmoke.
                addParticle(particle, "Main/Particles/" + particle.ToString() + "/PrefabParticles" + particle);
            }

            for (int i = 0; i < (int)GlobalModel.Count; ++i) {
                var model = (GlobalModel)i;
                // A value named Tree would give Main/Models/Tree/PrefabTree.
                addModel(model, "Main/Models/" + model.ToString() + "/Prefab" + model);
            }

            for (int i = 0; i < (int)GlobalImage.Count; ++i) {
                var image = (GlobalImage)i;
                addImage(image, "Main/Images/" + Util.camelCaseToLowerCase(image.ToString()));
            }

            for (int i = 0; i < (int)GlobalMaterial.Count; ++i) {
                var material = (GlobalMaterial)i;
                // Material paths have no subfolder: a value named Water gives
                // Main/Materials/MaterialWater.
                addMaterial(material, "Main/Materials/Material" + material);
            }
        }

        private static void loadIcon(Icon icon, string file) {
            int iconIndex = (int) icon;
            mOriginalIcons[iconIndex] = ResourceUtil.load<Texture2D>(file);
        }

        private static void loadTaskMarkerIcon(TaskMarker marker, string file) {
            int markerIndex = (int) marker;
            mOriginalTaskMarkers[markerIndex] = ResourceUtil.load<Texture2D>(file);
            // The companion task icon is found by swapping "marker" for "icon" in the path.
            // string.Replace is case-sensitive, so the TaskMarkers folder is untouched and
            // marker_x becomes icon_x in the same folder. Any lowercase "marker" inside the
            // converted enum name would also be replaced.
            mOriginalTaskIcons[markerIndex] = ResourceUtil.load<Texture2D>(file.Replace("marker", "icon"));
        }

        private static void loadSubCategoryIcon(SubCategory subCategory, string file) {
            int subCategoryIndex = (int) subCategory;
            // Loaded with tryLoad rather than load, as are the super-category, context-action and
            // buildable-category icons. getResizedTexture returns null for any slot left null.
            mOriginalSubCategoryIcons[subCategoryIndex] = ResourceUtil.tryLoad<Texture2D>(file);
        }

        private static void loadSuperCategoryIcon(SuperCategory superCategory, string file) {
            int superCategoryIndex = (int) superCategory;
            mOriginalSuperCategoryIcons[superCategoryIndex] = ResourceUtil.tryLoad<Texture2D>(file);
        }

        private static void loadContextIcon(ContextActionType action, string file) {
            int contextIndex = (int) action;
            mOriginalContextIcons[contextIndex] = ResourceUtil.tryLoad<Texture2D>(file);
        }

        private static void loadUiImage(UiImage image, string file) {
            int imageIndex = (int) image;
            mOriginalUiImages[imageIndex] = ResourceUtil.load<Texture2D>(file);
        }

        private static void addBuildableCategoryIcon(BuildableCategory structureCategory, string file) {
            int categoryIndex = (int) structureCategory;
            mOriginalBuildableCategoryIcons[categoryIndex] = ResourceUtil.tryLoad<Texture2D>(file);
        }

        private static void addWarningSign(WarningSign warningSign, string file) {
            mWarningSigns[(int)warningSign] = ResourceUtil.load<Texture2D>(file);
        }

        private static void addParticle(GlobalParticles particle, string file)
        {
            mParticles[(int)particle] = ResourceUtil.load<GameObject>(file);
        }

        private static void addModel(GlobalModel model, string file) {
            mModels[(int)model] = ResourceUtil.load<GameObject>(file);
        }

        private static void addImage(GlobalImage image, string file) {
            mImages[(int)image] = ResourceUtil.load<Texture2D>(file);
        }

        private static void addMaterial(GlobalMaterial material, string file) {
            mMaterials[(int)material] = ResourceUtil.load<Material>(file);
        }

        /// <summary>
        /// Each texture getter returns the copy scaled for the current GUI size, or null if the
        /// slot is empty. The returned texture may be the stored original itself, so destroying it
        /// would also destroy the original.
        /// </summary>
        public static Texture2D getIcon(Icon icon) {
            return getResizedTexture(mOriginalIcons, mResizedIcons, (int)icon);
        }

        public static Texture2D getTaskMarker(TaskMarker marker) {
            return getResizedTexture(mOriginalTaskMarkers, mResizedTaskMarkers,  (int)marker);
        }

        public static Texture2D getTaskIcon(TaskMarker marker)
        {
            return getResizedTexture(mOriginalTaskIcons, mResizedTaskIcons,  (int)marker);
        }

        public static Texture2D getContextIcon(ContextActionType action) {
            return getResizedTexture(mOriginalContextIcons, mResizedContextIcons, (int)action);
        }

        public static Texture2D getCategoryIcon(SubCategory category)
        {
            return getResizedTexture(mOriginalSubCategoryIcons, mResizedSubCategoryIcons, (int) category);
        }

        public static Texture2D getSuperCategoryIcon(SuperCategory category) {
            return getResizedTexture(mOriginalSuperCategoryIcons, mResizedSuperCategoryIcons, (int) category);
        }

        public static Texture2D getUiImage(UiImage image) {
            return getResizedTexture(mOriginalUiImages, mResizedUiImages, (int) image);
        }

        public static Texture2D getBuildableCategoryIcon(BuildableCategory category) {
            return getResizedTexture(mOriginalBuildableCategoryIcons, mResizedBuildableCategoryIcons, (int)category);
        }

        /// <summary>
        /// Lazily keeps resizedTextures[index] in step with the adjusted size of the original. The
        /// target size is the original's width and height, each passed through
        /// GuiConstants.getAdjustedSize and rounded to the nearest integer.
        /// </summary>
        private static Texture2D getResizedTexture(Texture2D[] originalTextures, Texture2D[] resizedTextures, int index) {
            var originalTexture = originalTextures[index];
            if (originalTexture != null)
            {
                var resizedTexture = resizedTextures[index];
                var size = new Vector2i(Mathf.RoundToInt(GuiConstants.getAdjustedSize(originalTexture.width)),
                    Mathf.RoundToInt(GuiConstants.getAdjustedSize(originalTexture.height)));
                // Rebuild when there is no cached texture or when its dimensions differ. Unity's
                // bool conversion also treats a destroyed texture as missing. Example: a 64x64
                // original whose adjusted size comes back as 79.6 targets 80x80. A cached 64x64
                // entry fails the check and is replaced, while an existing 80x80 one is returned
                // as is.
                if (!resizedTexture || size.x != resizedTexture.width ||
                    size.y != resizedTexture.height) {
                    // Free the stale scaled copy, but never the original, which the cache holds
                    // directly when no scaling was needed.
                    if (resizedTexture != null && resizedTexture != originalTexture) {
                        UnityEngine.Object.Destroy(resizedTexture);
                    }

                    // When the target matches the original, cache the original itself rather than
                    // creating a duplicate.
                    if (size.x == originalTexture.width && size.y == originalTexture.height) {
                        resizedTextures[index] = originalTexture;
                    }
                    else {
                        resizedTextures[index] = Util.createResizedTexture(originalTexture, size.x, size.y);
                    }
                }

                return resizedTextures[index];
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Unscaled getters return the asset stored by init, or null before init has run.
        /// </summary>
        public static Texture2D getWarningSign(WarningSign warningSign) {
            return mWarningSigns[(int)warningSign];
        }

        public static Material getMaterial(GlobalMaterial material) {
            return mMaterials[(int) material];
        }

        public static GameObject getModel(GlobalModel model) {
            return mModels[(int)model];
        }

        public static Texture2D getImage(GlobalImage image) {
            return mImages[(int)image];
        }

        public static GameObject getParticles(GlobalParticles particles) {
            return mParticles[(int)particles];
        }
    }
}
