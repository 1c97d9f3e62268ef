using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    /// <summary>
    /// Text editor using a plain HTML input instead of a Radzen component.
    /// </summary>
    public class ParameterInputText<T> : ComponentBase where T : class, IParametrable, new()
    {
        #region Paramètres d'entrée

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
        
        #region Données

        private string _data { get; set;} = null!;

        #endregion

        /// <summary>
        /// Construit l'affichage du champ de saisie.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "class", "input");
            // The record is written on keyup rather than on input or change, so text pasted with
            // the mouse is not saved until a key is released.
            builder.AddAttribute(2, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, UpdateValue));
            builder.AddAttribute(3, "value", BindConverter.FormatValue(_data, culture: null));
            // oninput keeps _data in step on every keystroke, before the keyup handler reads it.
            builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder(this, value => _data = value, _data, culture: null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n\n\n");
            builder.AddMarkupContent(6, "<style>\n.input {\n    width: 100%;\n    background-color: #CCDDDC;\n    border: 0px solid #ced4da;\n    border-radius: 1rem 1rem 1rem 1rem;\n    padding-left: 1rem;\n    padding-top: .3rem;\n    padding-bottom: .3rem;\n}\n</style>");
        }
        
        /// <summary>
        /// Met à jour la valeur de stockage lorsqu'il y a un changement de valeur.
        /// </summary>
        private void UpdateValue()
        {
            this.EntityData.SetPropertyValue(this.HeaderData.PropertyName, _data);
        }

        /// <summary>
        /// Initialise les données lors de l'initialisation du composant.
        /// </summary>
        protected override void OnInitialized()
        {
            // A missing or non-string value shows as empty text and is not written back until the
            // user types.
            this._data = (EntityData.GetPropertyValue(this.HeaderData.PropertyName) as string) ?? "";
        }
    }
}
