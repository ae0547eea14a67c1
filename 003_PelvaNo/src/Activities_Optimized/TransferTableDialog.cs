/*
 * Shows a bottom-anchored dialog with one tab per room and a swipeable page of tables under each
 * tab. The room string is split into id and name pairs, which build the tabs and the ordered list
 * of room ids handed to every page. Each page fragment receives this dialog and its tab position.
 * When a table is picked there, it calls TransferToTableEvent, which forwards to the table
 * activity and then dismisses the dialog.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using PelvaNo.Fragments;
using PelvaNo.Models;

namespace PelvaNo.Activities_Optimized;

public class TransferTableDialog : AppCompatDialogFragment
{
    private readonly TableActivity _tableActivity;
    private readonly List<TablesMobileModel> _mAllTables;
    private readonly List<PdaTableImagesModel> _tableImages;
    private readonly string _roomTables;
    
    public TransferTableDialog(TableActivity tableActivity, List<TablesMobileModel> mAllTables, List<PdaTableImagesModel> mTableImages, string roomTables)
    {
        _tableActivity = tableActivity;
        _mAllTables = mAllTables;
        _tableImages = mTableImages;
        _roomTables = roomTables;
    }

    public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        using var builder = new AlertDialog.Builder(_tableActivity, Resource.Style.MyThemeTransparentDialog);
        builder.SetTitle(Resource.String.transfer_order);
        // The empty handler makes Close only dismiss the dialog.
        builder.SetNegativeButton(Resource.String.close, (s, e) => {});
        
        var view = Activity.LayoutInflater.Inflate(Resource.Layout.AddItemDialog, new LinearLayout(Activity), false);
        // Items alternate id and name, so "3|Terrace|5|Hall" gives room ids 3 and 5 with tabs
        // Terrace and Hall.
        var splitTableRooms = _roomTables.Split("|");
        var tabLayout = (TabLayout)view.FindViewById(Resource.Id.tabLayout)!;
        var pager = (ViewPager)view.FindViewById(Resource.Id.pager)!;
        
        var roomTables = new List<int>();
        var position = 0;
        
        // The first child of the TabLayout is the strip holding the tab views, and each new tab
        // view is fetched from it by the running index tabsCount.
        var vg = (ViewGroup)tabLayout.GetChildAt(0)!;
        var tabsCount = 0;
        for (var i = 0; i < splitTableRooms.Length; i += 2)
        {
            roomTables.Add(Convert.ToInt32(splitTableRooms[i]));
            tabLayout.AddTab(tabLayout.NewTab().SetText(splitTableRooms[i+1]));
            var tab = vg.GetChildAt(tabsCount);
            // The tab's index is stored on its view so a click can switch the pager to the
            // matching page without animation.
            tab!.Tag = tabsCount;
            tab.Click += (_, _) =>
            {
                position = (int)tab.Tag;
                pager.SetCurrentItem((int)tab.Tag, false);
            };
            var margin = (ViewGroup.MarginLayoutParams)tab.LayoutParameters!;
            margin.MarginEnd = 3;
            margin.TopMargin = 10;
            tabsCount++;
        }

        // The page count equals the tab count, and page index i matches roomTables[i].
        var orderTablesTabPagerAdapter = new MyPagerAdapter(ChildFragmentManager, tabLayout.TabCount, this, _mAllTables, _tableImages, roomTables);
        pager.Adapter = orderTablesTabPagerAdapter;
        // Keeps the selected tab in step when the user swipes between pages.
        pager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
        // Opens on the page of the activity's default room.
        pager.SetCurrentItem(roomTables.IndexOf(_tableActivity.DefaultRoomID), false);
        pager.PageSelected += (_, e) =>
        {
            position = e.Position;
        };
        
        
        builder.SetView(view);
        var dialog = builder.Create()!;
        dialog.Window!.SetGravity(GravityFlags.Bottom);
        return dialog;
    }

    public override void OnResume()
    {
        base.OnResume();

        if (Resources!.Configuration!.Orientation == Android.Content.Res.Orientation.Portrait)
        {
            // In portrait the dialog spans the full width and two thirds of the height, so a 1920
            // px screen gives 1280 px. In landscape the rule is mirrored.
            Dialog!.Window!.SetLayout(ViewGroup.LayoutParams.MatchParent, Convert.ToInt32((Resources.DisplayMetrics!.HeightPixels / 1.5)));
        }
        else
        {
            Dialog!.Window!.SetLayout(Convert.ToInt32((Resources.DisplayMetrics!.WidthPixels / 1.5)), ViewGroup.LayoutParams.MatchParent);
        }
    }

    /// <summary>
    /// Invoked from the page fragments once a target table and its room are chosen.
    /// </summary>
    public void TransferToTableEvent(string tableName, int roomIDTo)
    {
        _tableActivity.TransferToTableEvent(tableName, roomIDTo);
        Dismiss();
    }
    
    
    private class MyPagerAdapter(FragmentManager fm, int tabCount, TransferTableDialog transferTableDialog, List<TablesMobileModel> mAllTables, List<PdaTableImagesModel> tableImages, List<int> roomIDs)
        : FragmentPagerAdapter(fm, BehaviorSetUserVisibleHint)
    {
        public override int Count => tabCount;

        public override Fragment GetItem(int position)
        {
            // A new fragment is created for each requested position and shares the same table,
            // image and room id lists.
            return new TransferTrableFragment(transferTableDialog, position, mAllTables, tableImages, roomIDs);
        }
    }
}
