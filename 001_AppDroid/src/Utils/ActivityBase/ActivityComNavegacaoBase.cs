/*
 * Hosts a Navigation component graph in one activity whose first screen is chosen by the caller,
 * and shares one BaseViewModel with the hosted screens. The caller puts a destination id under the
 * StartViewId extra. OnCreate builds the graph with that start destination, sets the toolbar as
 * the action bar and observes the view model's toolbar flag. Screens reach the activity only
 * through the view model: ToolbarEstaVisivel shows or hides the bar, SearchAction receives the
 * search text, and ExecutarSalvar both handles the save item and decides whether that item is
 * shown.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.Navigation.Fragment;
using AndroidX.Navigation.UI;
using App.Droid.Menu;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;

namespace App.Droid.Utils.ActivityBase
{
    [Activity(Label = "Selecionar Item", ParentActivity = typeof(DrawerActivity),WindowSoftInputMode = SoftInput.StateHidden)]
    public class ActivityComNavegacaoBase : AppCompatActivity
    {
        private BaseViewModel _baseViewModel;
        private Toolbar _toolbar;
        /// <summary>
        /// Intent extra key read in OnCreate; when the extra is absent the graph starts at
        /// homeFragment.
        /// </summary>
        public static string StartViewId = "START_VIEW_ID";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_com_navegacao);
            _baseViewModel = this.ObterViewModel(() => new BaseViewModel());
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            var startViewId = Intent.GetIntExtra(StartViewId, Resource.Id.homeFragment);
            var host = (NavHostFragment)SupportFragmentManager.FindFragmentById(Resource.Id.nav_host_fragment)!;
            var navGraph = host.NavController.NavInflater.Inflate(Resource.Navigation.mobile_navigation);
            var navController = host.NavController;
            // The start destination has to be set before the graph is assigned, because assigning
            // Graph navigates to the graph's start destination.
            navGraph.StartDestination = startViewId;
            navController.Graph = navGraph;
            ConfigurarObserver();
        }

        private void ConfigurarObserver()
        {
            // The callback receives the unwrapped bool and shows or hides the action bar; new
            // values come from BaseViewModel.ExibirToolbar.
            this._baseViewModel.ToolbarEstaVisivel.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<bool>(exibir =>
            {
                if (exibir)
                {
                    this.SupportActionBar!.Show();
                    return;
                }

                this.SupportActionBar!.Hide();
            }));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Up closes the whole activity rather than popping the navigation back stack; base
            // handling still runs afterwards for every item.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }

            if (item.ItemId == Resource.Id.mi_salvar)
            {
                _baseViewModel.ExecutarSalvar?.Invoke();
            }
            return base.OnOptionsItemSelected(item);
        }
        
        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.toolbar_menu, menu);
            var menuItem = menu?.FindItem(Resource.Id.mi_procurar);

            if (menuItem is null)
            {
                return base.OnCreateOptionsMenu(menu);
            }

            // Without a SearchView as action view the method returns before
            // ConfigurarOpcaoDeSalvar, so the save item keeps the visibility set in the menu
            // resource.
            if (menuItem.ActionView is not SearchView searchView)
            {
                return base.OnCreateOptionsMenu(menu);
            }

            searchView.QueryHint = "Pesquisar";
            searchView.QueryTextChange += (sender, e) =>
            {
                e.Handled = TextoPesquisaAlterado(e.NewText);
            };
            ConfigurarOpcaoDeSalvar(menu);
            return base.OnCreateOptionsMenu(menu);
        }

        private void ConfigurarOpcaoDeSalvar(IMenu? menu)
        {
            var menuItem = menu?.FindItem(Resource.Id.mi_salvar);
            // This is checked only when the menu is built, so an ExecutarSalvar assigned later
            // does not show the item until the menu is created again.
            menuItem?.SetVisible(_baseViewModel.ExecutarSalvar is not null);
        }
        
        private bool TextoPesquisaAlterado(string pesquisa)
        {
            this._baseViewModel.SearchAction?.Invoke(pesquisa);
            // Always reports the text change as handled, whether or not a SearchAction is set.
            return true;
        }
    }

    public class BaseViewModel : ViewModel
    {
        #region Atributos
        public Action<string> SearchAction;
        public Action ExecutarSalvar;

        private MutableLiveData _exibirToolbar { get; } = new MutableLiveData(new LiveDataHolder<bool>(false));
        #endregion

        #region Observables

        public LiveData ToolbarEstaVisivel => this._exibirToolbar;
        #endregion

        #region Métodos

        public void ExibirToolbar(bool value)
        {
            // PostValue hands the value to the main thread, so this may be called from any thread,
            // and observers see the value later rather than during this call.
            this._exibirToolbar.PostValue(new LiveDataHolder<bool>(value));
        }
        #endregion
    }

}
