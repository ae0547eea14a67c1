/*
 * Feeds pages to a ViewPager. The page count is fixed at construction, and every requested
 * position gets a new InventoryFragment that holds the same InventoryActivity and that position.
 */
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using PelvaNo.Activities;
using PelvaNo.Fragments;

namespace PelvaNo.Classes;

public class MyPagerAdapter : FragmentPagerAdapter
{
    private readonly int _tabCount;
    private readonly InventoryActivity _inventoryPreviewMain;

    // The pages load when they become visible to the user (InventoryFragment.UserVisibleHint).
    public MyPagerAdapter(FragmentManager fm, int tabCount, InventoryActivity inventoryPreviewMain) : base(fm, BehaviorSetUserVisibleHint)
    {
        _tabCount = tabCount;
        _inventoryPreviewMain = inventoryPreviewMain;
    }

    public override int Count => _tabCount;

    public override Fragment? GetItem(int position)
    {
        return new InventoryFragment(_inventoryPreviewMain, position);
    }
}
