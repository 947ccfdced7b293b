/*
 * Exposes the editor model's lists, selections and working config to the view and wraps Save,
 * Enable and Disable as commands. The selection properties pass straight through, so the model
 * holds the only state.
 */
using System.Collections.Generic;
using AtolRestClient.Common.Enums;
using Plugin.App.UI.Base;
using Plugin.App.UI.Models;

namespace Plugin.App.UI.ViewModels
{
    internal class AtolConfigEditorViewModel : BaseViewModel
    {
        private AtolConfigEditorModel _model;
        
        public override void InitializeViewModel()
        {
            // Casts the base Model; every property below reads _model, so this must run before the
            // view binds to them.
            _model = (AtolConfigEditorModel) Model;
        }
        
        public List<PaymentListItem> PaymentTypes => _model.PaymentTypes;
        
        public List<SnoModel> ListSnoModels => _model.ListSnoModels;
        
        public List<AgentTypeModel> ListAgentTypeModels => _model.ListAgentTypeModels;

        public Sno SnoSelectedValue
        {
            get => _model.SnoSelectedValue;
            set => _model.SnoSelectedValue = value;
        }
        
        public AgentTypeWrapper AgentTypeSelectedValue
        {
            get => _model.AgentTypeSelectedValue;
            set => _model.AgentTypeSelectedValue = value;
        }
        
        public App.Models.IConfig Config => _model.Config;
        
        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the same model call.
        /// </summary>
        public RelayCommand SaveCommand => new RelayCommand((obj) =>
        {
            _model.Save();
        });

        public RelayCommand EnableCommand => new RelayCommand((obj) =>
        {
            _model.Enable();
        });

        public RelayCommand DisableCommand => new RelayCommand((obj) =>
        {
            _model.Disable();
        });
    }
}
