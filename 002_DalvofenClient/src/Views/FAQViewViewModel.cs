/*
 * Backs an FAQ screen. OnActive loads the entries for the current language into AllData, and
 * SearchText narrows that list into Items. Picking an item moves its content into Html and opens
 * the detail view, and Back closes the detail before leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonSerivces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;

namespace Dalvofen.Client.Views;

/// <summary>
/// FAQViewViewModel
/// </summary>
public class FAQViewViewModel : ObservableRecipient
{
    public List<Datum> AllData { get; set; }

    private List<Datum> data;

    private string _html = "<h1>Loading</h1>";

    public List<Datum> Items
    {
        get => data;
        set
        {
            SetProperty(ref data, value);
        }
    }

    public string Html
    {
        get => _html;
        set
        {
            SetProperty(ref _html, value);
        }
    }
    
    
    private string _searchText;
    public string SearchText
    {
        get => _searchText;
        set
        {
            SetProperty(ref _searchText, value);
            
            // Matching is a case-insensitive substring search on the title, always run over the
            // full AllData list, so an empty search text restores every entry.
            Items = AllData.Where(item => item.tittle.ToLower().Contains(value.ToLower())).ToList();
            
        }
    }
    
    private bool _detailShow;

    public bool DetailShow
    {
        get => _detailShow;
        set
        {
            SetProperty(ref _detailShow, value);
        }
    }

    
    

    
    public RelayCommand<Datum> ItemClickCommand
    {
        get
        {
            return new RelayCommand<Datum>((item) =>
            {
                Html = item.content;
                DetailShow = true;
            });
        }
    }

    public RelayCommand BackCommand
    {
        get
        {
            return new RelayCommand(() =>
            {
                // The first Back only hides an open detail; the screen is left only when no detail
                // is shown.
                if (DetailShow)
                {
                    DetailShow = false;
                    return;
                }
                MainWindow.Back();

                App.LanguageChanged = null;
            });
        }
    }
    
    public async Task OnActive()
    {
        MessageBoxEx.ShowAsync(System.Windows.Application.Current.Resources["LOADING"].ToString());


        AllData = await Task.Run(() =>
        {
            MeasureService measureService = new MeasureService();

            // The service is asked for language 1 when the configured language is CN and 0
            // otherwise. The call runs on a worker thread so the UI thread is not blocked while
            // the loading message shows.
            var data = measureService.GetALL(Config.Language == "CN" ? 1 : 0);

            return data.data.ToList();
        });
        
        MessageBoxEx.CloseAll();

        Items = AllData;
    }
}
