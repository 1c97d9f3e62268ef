/*
 * Shows TEntity records from ParameterFrontService in a Radzen grid that can be paged and sorted,
 * with add, edit and delete actions that open dialogs from ParameterDialogService.
 * OnInitializedAsync loads the column headers and a first data set. After that the grid calls
 * LoadData on each page or sort change, and LoadData refetches the records, narrows them to the
 * Parent's children and through CustomFilter, sorts them in memory and hands the grid one page.
 * Add, edit and successful delete all end in OnUpdate, which reloads the grid and raises Change.
 * The grid's selection is stored in _selectedDatas and then pushed to the SelectedEntity binding
 * and to OnRowSelected.
 */
using Castle.Core.Internal;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Internal;
using com.evrivo.lib.parametrages.Front.Services;
using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace com.evrivo.lib.parametrages.Front.Components
{
    /// <summary>
    /// Composant de gestion d'une entité
    /// </summary>
    public partial class Parameter<TEntity> : ComponentBase where TEntity : class, IParametrable, new()
    {
        [Inject] private ParameterDialogService ParameterDialogService { get; set; }
        [Inject] private ParameterFrontService ParameterFrontService { get; set; }

        [Parameter] public string Class { get; set; } = ""; // Classe CSS à appliquer au tableau

        [Parameter] public string Height { get; set; } = "100%"; // Hauteur du tableau 
        [Parameter] public string Width { get; set; } = "100%"; // Largeur du tableau 

        [Parameter] public string EntityName { get; set; } = ""; // Nom spécifique à l'entité

        /// <summary>
        /// Raised by OnUpdate after the grid has reloaded, that is after each add or edit dialog
        /// and after each confirmed delete, and only if a handler is bound.
        /// </summary>
        [Parameter] public EventCallback Change { get; set; }
        
        /// <summary>
        /// Chemin d'accès relatif de l'api pour dialoguer avec le front.
        /// </summary>
        [Parameter] public string ControllerURL { get; set; }

        /// <summary>
        /// Permet d'activer la possibilité de selectionner une ligne et donc de modifier et supprimer
        /// </summary>
        [Parameter] public bool AllowSelection { get; set; }

#region Variables du Binding

        /// <summary>
        /// Permet de passer en paramètre l'entité sélectionnée
        /// </summary>
        [Parameter] public TEntity SelectedEntity { get; set; }

        /// <summary>
        /// Permet de binder l'élément sélectionné (bindé au SelectedEntity)
        /// </summary>
        [Parameter] public EventCallback<TEntity> SelectedEntityChanged { get; set; }

        /// <summary>
        /// Permet de binder l'event sur la sélection d'une row
        /// </summary>
        [Parameter] public EventCallback OnRowSelected { get; set; }

#endregion

#region Variables privés

        /// <summary>
        /// Starts true so that the first render, before OnInitializedAsync finishes, shows the grid
        /// in its loading state.
        /// </summary>
        private bool _isLoading = true; // Si l'entité est en train de charger
        /// <summary>
        /// Set at the end of OnInitializedAsync, even when loading failed, and checked by
        /// RenderColumns so the actions column is only built once _headerData has been fetched.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so Reload and OnUpdate
        /// only work after the first render.
        /// </summary>
        private RadzenDataGrid<ParameterEntityData<TEntity>> _dataGrid;

        /// <summary>
        /// Two-way bound to the grid's Value. In single selection mode it holds at most one row,
        /// and OnRowSelect reads it.
        /// </summary>
        private IList<ParameterEntityData<TEntity>> _selectedDatas { get; set; } =
            new List<ParameterEntityData<TEntity>>();

        private ParameterHeaderData _headerData = new ParameterHeaderData();

        /// <summary>
        /// The page currently handed to the grid. It stays null until the first LoadData call.
        /// </summary>
        private IEnumerable<ParameterEntityData<TEntity>> _entityList { get; set; }
        /// <summary>
        /// The full record set from the last fetch. FilterByParent and ApplyCustomFilter replace
        /// its Datas with the filtered subset.
        /// </summary>
        private ParameterEntitiesData<TEntity> _data { get; set; } = new ParameterEntitiesData<TEntity>();

        /// <summary>
        /// Total number of rows left after filtering and before paging. The grid uses it to size
        /// its pager.
        /// </summary>
        private int _count { get; set; }

        // Attribut d'isolation CSS du composant
        private const string ScopeAttribute = "b-wzxoz9yu9l";

#endregion

#region Params

        /// <summary>
        /// Optional filter over the entities, applied in LoadData after the parent filter.
        /// </summary>
        [Parameter] public FitlerMethod CustomFilter { get; set; } = null;

        /// <summary>
        /// Parent record of a child table. Its Id restricts the rows in FilterByParent and is
        /// written into new entities in AddEntity.
        /// </summary>
        [Parameter] public IEntity Parent { get; set; }

        /// <summary>
        /// Name of the TEntity property that holds the parent's Id. When set, LoadData filters by
        /// it and IsDisplayedColumn hides that column.
        /// </summary>
        [Parameter] public string ChildPropertyName { get; set; }

#endregion

#region Rendu

        /// <summary>
        /// The tree is built by hand, and the sequence numbers are fixed constants so Blazor's
        /// diffing can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Width and height are also used as both min and max, so the wrapper keeps exactly the
            // given size. For example, Width "100%" yields width, max-width and min-width all at
            // 100%.
            string size = $"width: {Width}; height: {Height}; max-width: {Width}; max-height: {Height}; min-width: {Width}; min-height: {Height}; ";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", size);
            // Added with no value. The same attribute is on the elements built below and on the
            // style element in Styles.
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenComponent<RadzenDataGrid<ParameterEntityData<TEntity>>>(3);
            builder.AddAttribute(4, "AllowFiltering", false);
            builder.AddAttribute(5, "AllowPaging", true);
            builder.AddAttribute(6, "AllowRowSelectOnRowClick", AllowSelection);
            builder.AddAttribute(7, "AllowSorting", true);
            builder.AddAttribute(8, "class", Class + " parameterTable");
            builder.AddAttribute(9, "Count", _count);
            builder.AddAttribute(10, "Data", _entityList);
            builder.AddAttribute(11, "IsLoading", _isLoading);
            // The grid calls LoadData to get its rows, so Data and Count are refreshed there
            // rather than here.
            builder.AddAttribute(12, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddAttribute(13, "RowSelect",
                EventCallback.Factory.Create<ParameterEntityData<TEntity>>(this, OnRowSelect));
            builder.AddAttribute(14, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(15, "Value", _selectedDatas);
            // Keeps _selectedDatas in step with the grid's selection. OnRowSelect waits before
            // reading it so this assignment has run first.
            builder.AddAttribute(16, "ValueChanged",
                EventCallback.Factory.Create<IList<ParameterEntityData<TEntity>>>(this,
                    value => _selectedDatas = value));
            builder.AddAttribute(17, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(18, "EmptyTemplate", (RenderFragment)RenderEmptyRows);
            builder.AddComponentReferenceCapture(19,
                grid => _dataGrid = (RadzenDataGrid<ParameterEntityData<TEntity>>)grid);
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(20, "\n\n\n");
            builder.AddMarkupContent(21, Styles);
        }

        /// <summary>
        /// Colonnes du tableau : une par propriété de l'entité puis la colonne des actions
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            // One column for each header entry. Sequence numbers may repeat inside the loop
            // because each iteration produces the same frame shape.
            foreach (var column in _headerData.EntityHeaders.Where(IsDisplayedColumn))
            {
                builder.OpenComponent<RadzenDataGridColumn<ParameterEntityData<TEntity>>>(0);
                // This property name is what the grid puts in LoadDataArgs.Sorts when the column
                // is sorted, and LoadData passes it to GetPropertyValue.
                builder.AddAttribute(1, "Property", column.PropertyName);
                builder.AddAttribute(2, "Title", column.Name);
                builder.AddAttribute(3, "TextAlign", TextAlign.Center);
                // Each cell is drawn by ParameterColumnRenderer, which gets the row wrapper and
                // the header describing the column.
                builder.AddAttribute(4, "Template",
                    (RenderFragment<ParameterEntityData<TEntity>>)(data => cellBuilder =>
                    {
                        cellBuilder.OpenComponent<ParameterColumnRenderer<TEntity>>(0);
                        cellBuilder.AddAttribute(1, "Data", data);
                        cellBuilder.AddAttribute(2, "Header", column);
                        cellBuilder.CloseComponent();
                    }));
                builder.CloseComponent();
            }

            // Addable and Deletable come from _headerData, so the actions column waits until
            // initialization has completed.
            if (_isInitialized)
            {
                builder.OpenComponent<RadzenDataGridColumn<ParameterEntityData<TEntity>>>(5);
                builder.AddAttribute(6, "TextAlign", TextAlign.Right);
                builder.AddAttribute(7, "Sortable", false);
                builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)RenderActionsHeader);
                // The lambda captures the row wrapper, so each row's icons act on that row's Id.
                builder.AddAttribute(9, "Template",
                    (RenderFragment<ParameterEntityData<TEntity>>)(data =>
                        actionsBuilder => RenderActions(actionsBuilder, data)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Une colonne est affichée sauf, dans un tableau enfant, celle qui pointe sur le parent
        /// </summary>
        private bool IsDisplayedColumn(ParameterHeaderData.ParameterHeaderColumn column)
        {
            // With ChildPropertyName unset (null), a column is hidden only if its PropertyName is
            // also null, so normally all columns show.
            return column.PropertyName != ChildPropertyName;
        }

        /// <summary>
        /// En-tête de la colonne des actions (ajout)
        /// </summary>
        private void RenderActionsHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style",
                "display: flex; flex-direction: row; align-items: center; gap: 5px; justify-content: flex-end;padding-right: 0.75rem;");
            builder.AddAttribute(2, ScopeAttribute);

            // The add icon is only rendered when the header data allows additions, and it opens
            // AddEntity.
            if (_headerData.Addable)
            {
                builder.OpenElement(3, "i");
                builder.AddAttribute(4, "title", "Ajouter");
                builder.AddAttribute(5, "class", "far fa-plus-square addOn");
                builder.AddAttribute(6, "aria-hidden", "true");
                builder.AddAttribute(7, "onclick",
                    EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, AddEntity));
                builder.AddAttribute(8, ScopeAttribute);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Actions d'une ligne (modification et suppression)
        /// </summary>
        private void RenderActions(RenderTreeBuilder builder, ParameterEntityData<TEntity> data)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style",
                "display: flex; flex-direction: row; align-items: center; gap: 5px; justify-content: flex-end;");
            builder.AddAttribute(2, ScopeAttribute);

            // The edit icon is always shown. Only deletion depends on the header data and on the
            // row.
            builder.OpenElement(3, "i");
            builder.AddAttribute(4, "title", "Modifier");
            builder.AddAttribute(5, "class", "far fa-edit editOn");
            builder.AddAttribute(6, "aria-hidden", "true");
            builder.AddAttribute(7, "onclick",
                EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this,
                    () => EditEntity(data.Data.Id)));
            builder.AddAttribute(8, ScopeAttribute);
            builder.CloseElement();

            // With Deletable off, no trash icon appears at all. With it on, a row that cannot be
            // deleted gets an inert trashOff icon instead of a clickable one.
            if (_headerData.Deletable)
            {
                if (data.CanBeDeleted)
                {
                    builder.OpenElement(9, "i");
                    builder.AddAttribute(10, "title", "Supprimer");
                    builder.AddAttribute(11, "class", "far fa-trash-alt trashOn");
                    builder.AddAttribute(12, "aria-hidden", "true");
                    builder.AddAttribute(13, "onclick",
                        EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this,
                            () => DeleteEntity(data.Data.Id)));
                    builder.AddAttribute(14, ScopeAttribute);
                    builder.CloseElement();
                }
                else
                {
                    // Written as raw markup because it has no handler, and the scope attribute is
                    // added by hand to keep it in line with the other elements.
                    builder.AddMarkupContent(15,
                        "<i class=\"far fa-trash-alt trashOff\" aria-hidden=\"true\" " + ScopeAttribute + "></i>");
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Contenu affiché quand le tableau est vide
        /// </summary>
        private void RenderEmptyRows(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "Parameter_EmptyRows");
            builder.AddAttribute(2, ScopeAttribute);
            // EntityName defaults to empty, which leaves a doubled space in the message.
            builder.AddContent(3, "Aucun élément " + EntityName + " n'est disponible");
            builder.CloseElement();
        }

        /// <summary>
        /// CSS written after the grid on every render with AddMarkupContent. The selectors target
        /// Radzen's generated grid classes and this component's own icon classes.
        /// </summary>
        private const string Styles = @"<style b-wzxoz9yu9l>
    .Parameter_EmptyRows {
        width: 100%;
        display: flex;
        align-items: center;
        justify-content: center;
    }

    /* Icones */
    .addOn {
        cursor: pointer;
        font-size: large;
        color: white;
    }
    .editOn {
        cursor: pointer;
    }
    .trashOn {
        cursor: pointer;
        color: #f9777f;
    }
    .trashOff {
        cursor: not-allowed;
    }
    .reloadOn {
        cursor: pointer;
        color: #ffffff;
    }

    /* Style du tableau*/
    .rz-grid-table {
        width: 100%;
    }

    .mainTable {
        overflow: auto;
        height: 100%;
    }

    /* Style des headers */
    .mainTable .rz-grid-table thead th {
        background-color: #025351 !important;
        padding: 5px !important;
    }

    .mainTable .rz-grid-table thead th:not(:last-child) {
        border: none !important;
    }

    /* Style du texte dans les headers */
    .mainTable .rz-grid-table thead th div span.rz-column-title {
        color: white;
    }

    /* Style des lignes du tableau */
    .mainTable .rz-grid-table tr td {
        padding: 3px;
    }

    .mainTable .rz-datatable-even td {
        background-color: white !important;
    }

    .mainTable .rz-datatable-odd td {
        background-color: #D0E1E1 !important;
    }

    .mainTable .rz-grid-table td {
        border: none !important;
    }

    /* Style ligne sélectionné tableau */
    .mainTable .rz-state-highlight td {
        background-color: #efb209 !important;
        color: white !important;
    }

    /* Style des icones de tri */
    .mainTable .rz-sortable-column .rzi-sort {
        color: white !important;
    }

    /* Style des cellules pour les filtres des colonnes*/
    .mainTable .rz-grid-table thead th > .rz-cell-filter {
        background-color: #025351 !important;
        border-top-color: #025351 !important;
    }

    /* Style des progress bar */
    .mainTable .rz-progressbar-value {
        background-color: #54b85e;
    }
    
    .rz-datatable-thead th .rz-column-title, .rz-grid-table thead th .rz-column-title {
        display: inline-block !important;
        font-size: 0.75rem !important;
        line-height: inherit !important;
        text-transform: none !important;
        padding: 0 0 0.625rem 0.625rem !important;
        font-weight: bold !important;
        vertical-align: unset !important;
    }

    .rz-selectable .rz-datatable-even:hover:not(.rz-state-highlight) .rz-cell-data, .rz-selectable .rz-datatable-odd:hover:not(.rz-state-highlight) .rz-cell-data {
        font-weight: bold !important;
        color: black !important;
    }
</style>";

#endregion

        protected override async Task OnInitializedAsync()
        {
            // Only ParametrableFrontException is caught and shown in a dialog. The flags below are
            // still reset afterwards so the grid leaves its loading state.
            try
            {
                _isLoading = true; // On définit l'état de chargement a true 

                // On lance la récupération des datas parameter
                var taskData = ParameterFrontService.GetParameterEntitiesData<TEntity>();

                // On récupère les données du header de l'entité
                _headerData = await ParameterFrontService.GetParameterHeaderData<TEntity>();
                // The data request was started before the header request was awaited, so the two
                // calls are in flight together and the data task is awaited only here.
                _data = await taskData;
            }
            catch (ParametrableFrontException parameterEx)
            {
                await ParameterDialogService.ErrorDialog(parameterEx);
            }

            _isLoading = false; // On définit l'état de chargement a false
            _isInitialized = true;

            // Forces a render with the loaded header so the columns and the actions column appear.
            StateHasChanged();
        }

        /// <summary>
        /// méthode pour réinitialiser le compoosant (suite à des filtres par exemple)
        /// </summary>
        public async Task Reload()
        {
            // Refreshes _data before asking the grid to reload. The grid's reload goes back
            // through LoadData, which fetches again and applies the filters, sorting and paging.
            _data = await ParameterFrontService.GetParameterEntitiesData<TEntity>();
            await _dataGrid.Reload();
        }

        /// <summary>
        /// méthode pour gérer le changement des données
        /// </summary>
        private async Task OnUpdate()
        {
            // Reloading runs LoadData, so edits and deletions appear before Change handlers run.
            await _dataGrid.Reload();

            if (Change.HasDelegate)
            {
                await Change.InvokeAsync();
            }
        }

        /// <summary>
        /// fonction liée à l'event du controle pour charger les données
        /// </summary>
        private async Task LoadData(LoadDataArgs args)
        {
            try
            {
                _isLoading = true;

                // Renders the loading state, and the short await yields so that render can take
                // place before the fetch begins.
                StateHasChanged();
                await Task.Delay(1);

                // Each call starts from a fresh full data set, so the filters below never build on
                // an earlier filtered list.
                _data = await ParameterFrontService.GetParameterEntitiesData<TEntity>();

                // Only the first sort descriptor is used. When there is none, sortOrder is null
                // and the rows keep the order the service returned.
                var sortOrder = args.Sorts?.FirstOrDefault()?.SortOrder;
                var sortProperty = args.Sorts?.FirstOrDefault()?.Property ?? "";

                // Si aucun parent n'est défini on affiche rien
                if (!ChildPropertyName.IsNullOrEmpty()) //On a défini un filtre enfant
                {
                    // Runs whenever ChildPropertyName is set. With no Parent this yields an empty
                    // list, so a child table shows nothing until its parent is known.
                    FilterByParent();
                }

                if (CustomFilter is not null)
                {
                    ApplyCustomFilter();
                }

                if (sortOrder is null)
                {
                    _entityList = _data.Datas;
                }
                else
                {
                    if (sortOrder == SortOrder.Ascending)
                    {
                        // Sorts on the value GetPropertyValue returns for the sorted column's
                        // property name.
                        _entityList = _data.Datas
                            .OrderBy(d => d.GetPropertyValue(sortProperty)).ToList();
                    }
                    else
                    {
                        _entityList = _data.Datas
                            .OrderByDescending(d => d.GetPropertyValue(sortProperty)).ToList();
                    }
                }

                // The grid pages through LoadData, so it is handed only the requested page.
                _entityList = _entityList.Skip(args.Skip ?? 0).Take(args.Top ?? int.MaxValue).ToList();

                // Counted on the filtered set before paging. In the example above this is 45, so
                // the pager shows every page.
                _count = _data.Datas.Count();
                _isLoading = false;
                StateHasChanged();
                await Task.Delay(1);
            }
            catch (ParametrableFrontException parameterEx)
            {
                // Clears the loading state before the error dialog so the grid is not left showing
                // progress.
                _isLoading = false;
                StateHasChanged();
                await ParameterDialogService.ErrorDialog(parameterEx);
            }
        }

        /// <summary>
        /// Méthode appelée lors de l'ajout d'un élément
        /// </summary>
        private async Task AddEntity()
        {
            // On récupère les datas
            ParameterEntityData<TEntity> newEntity =
                new ParameterEntityData<TEntity>(); // Crée une nouvelle instance de l'entité

            // Seulement pour les entités filles
            if (Parent is not null)
            {
                // Precondition: when Parent is set, ChildPropertyName must name a public property
                // of TEntity. Otherwise GetProperty returns null and SetValue throws.
                Type type = typeof(TEntity);
                PropertyInfo propParent = type.GetProperty(ChildPropertyName);
                // Pre-fills the new child with its parent's Id so the saved record passes
                // FilterByParent on the next load.
                propParent.SetValue(newEntity.Data, Parent.Id);
            }

            // On gère l'Edit
            await ParameterDialogService.EditDialog<TEntity>("Ajout d'un élément " + EntityName, _headerData,
                newEntity);

            // Runs once the dialog has returned, whatever the user did in it.
            await OnUpdate();
        }

        /// <summary>
        /// Méthode appelée lors de l'édition d'un élément
        /// </summary>
        /// <param name="entityId"></param>
        private async Task EditEntity(string entityId)
        {
            // On récupère l'item sélectionné
            ParameterEntityData<TEntity> select = _data.Datas.First(p => p.Data.Id == entityId);

            // On gère l'Edit
            await ParameterDialogService.EditDialog<TEntity>("Modification d'un élément " + EntityName, _headerData,
                select);

            // Reloads after the dialog so changes made in it show up in the grid.
            await OnUpdate();
        }

        /// <summary>
        /// Méthode appelée lors de la suppression d'une entité
        /// </summary>
        /// <param name="entityId"></param>
        private async Task DeleteEntity(string entityId)
        {
            try
            {
                // On demande confirmation 
                bool delete = await ParameterDialogService.Ask("Attention !",
                    "Êtes-vous sûr de vouloir supprimer définitivement cet élément " + EntityName + " ?");

                // Nothing is deleted or reloaded unless the user confirms.
                if (delete)
                {
                    // On lance la suppression de l'item
                    await ParameterFrontService.Delete<TEntity>(entityId);

                    await OnUpdate();
                }
            }
            catch (ParametrableFrontException parameterEx)
            {
                // Errors of this type from the question, the delete or the reload end here. Other
                // exception types propagate.
                await ParameterDialogService.ErrorDialog(parameterEx);
            }
        }

        /// <summary>
        /// Méthode appelée lors de la sélection d'une ligne
        /// </summary>
        private async void OnRowSelect()
        {
            // On laisse la sélection se mettre à jour
            await Task.Delay(1);

            // Runs after a short delay so the grid's ValueChanged has already replaced
            // _selectedDatas.
            if (SelectedEntityChanged.HasDelegate)
            {
                // On indique l'element selectionné 
                TEntity selectedEntity =
                    _selectedDatas.FirstOrDefault()
                        ?.Data; // On l'instancie en premier car une fois déselécionné, il est remis à null 
                // Passes null when the click cleared the selection, since _selectedDatas is then
                // empty.
                await SelectedEntityChanged.InvokeAsync(selectedEntity);
            }

            if (OnRowSelected.HasDelegate)
            {
                await OnRowSelected.InvokeAsync();
            }
        }

        /// <summary>
        /// fonction pour filtrer les données visibles en fonction de l'id du parent
        /// </summary>
        public void FilterByParent()
        {
            // Replaces Datas with the rows whose parent property equals Parent.Id, or with an
            // empty list when there is no Parent. The property value must be a string or null, or
            // the cast throws.
            _data.Datas = Parent is null
                ? new List<ParameterEntityData<TEntity>>()
                : _data.Datas.Where(d => (string)d.GetPropertyValue(ChildPropertyName) == Parent.Id).ToList();
        }

        /// <summary>
        /// fonction pour filtrer les données visible d'une sous entité en fonction d'une lambda expression
        /// </summary>
        private void ApplyCustomFilter()
        {
            if (CustomFilter is null)
            {
                return;
            }

            // The filter sees bare entities, and its result is mapped back to the wrappers by Id.
            IEnumerable<TEntity> entities = _data.Datas.Select(d => d.Data);
            entities = CustomFilter(entities).ToList();

            IEnumerable<string> ids = entities.Select(e => e.Id);

            // For example, with 5 rows and a filter that keeps the entities with Ids "a" and "c",
            // Datas becomes those 2 wrappers in their original order. Any wrapper whose Id matches
            // a returned entity is kept.
            _data.Datas = _data.Datas.Where(d => ids.Contains(d.Data.Id)).ToList();
        }


        /// <summary>
        /// Definition de la méthode à utiliser pour le filtre custom
        /// </summary>
        public delegate IEnumerable<TEntity> FitlerMethod(IEnumerable<TEntity> entities);
    }
}
