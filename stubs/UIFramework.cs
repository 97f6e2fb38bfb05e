// Stand-in for UIFramework, the in-game settings menu: it keeps what is registered and draws no menu.
using MelonLoader;
using UIFramework.Models;

namespace UIFramework.Models
{
    public class MelonModel
    {
        public MelonBase Melon;
        public MelonPreferences_Category[] Categories;
    }
}

namespace UIFramework
{
    public static class UI
    {
        public static MelonModel RegisterMelon(MelonBase melon, params MelonPreferences_Category[] categories) =>
            new() { Melon = melon, Categories = categories };
    }
}
