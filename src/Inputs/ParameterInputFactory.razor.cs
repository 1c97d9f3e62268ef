using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Components.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    /// <summary>
    /// Composant représentant une fabrique d'entrées pour le paramétrage.
    /// </summary>
    /// <typeparam name="T">Type de données associé à l'entrée.</typeparam>
    public class ParameterInputFactory<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Paramètres d'entrée

        /// <summary>
        /// Classe CSS pour le conteneur de l'entrée.
        /// </summary>
        [Parameter]
        public string Class { get; set; } = null!;

        /// <summary>
        /// Données de l'entité paramétrée.
        /// </summary>
        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; } = null!;

        /// <summary>
        /// Données d'en-tête pour la colonne de paramètres.
        /// </summary>
        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; } = null!;

        #endregion

        /// <summary>
        /// Construit l'affichage du conteneur et de son entrée.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            // The editor is rebuilt on each render from HeaderData.EParameterType.
            builder.AddContent(2, GetInput(HeaderData.EParameterType));
            builder.CloseElement();
        }

        /// <summary>
        /// Renvoie un composant d'entrée en fonction du type de paramètres.
        /// </summary>
        /// <param name="eParameterType">Type de paramètres.</param>
        /// <returns>Composant d'entrée.</returns>
        public RenderFragment GetInput(EParameterType eParameterType)
        {
            // The type is chosen eagerly, so an unsupported type throws while the parent renders,
            // not later when the fragment runs.
            Type fragmentType = eParameterType switch
            {
                EParameterType.Text => typeof(ParameterInputText<T>),
                
                EParameterType.Color => typeof(ParameterInputColor<T>),
                
                EParameterType.Date => typeof(ParameterInputDate<T>),

                EParameterType.Entity => typeof(ParameterInputEntity<T>),
                
                EParameterType.CheckBox => typeof(ParameterInputCheckBox<T>),
                
                EParameterType.Doc => typeof(ParameterInputDoc<T>),
                
                _ => throw new Exception($"Aucun composant graphique n'implémente la gestion du type {eParameterType}")
            };

            // Every editor takes the same two parameters, EntityData and HeaderData, by name; a
            // new editor type must declare both with exactly these names.
            return builder =>
            {
                // The sequence numbers are fixed, so a change in parameter type gives a different
                // component type at the same position, and Blazor replaces the editor instead of
                // reusing it.
                builder.OpenComponent(0, fragmentType);
                builder.AddAttribute(1, "EntityData", this.EntityData);
                builder.AddAttribute(2, "HeaderData", this.HeaderData);
                builder.CloseComponent();
            };
        }
    }
}
