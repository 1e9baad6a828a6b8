/*
 * Chooses which start page the home screen shows for a side menu selection. `Execute` accepts a
 * `SideMenuItem`, taking its mode and attached object, or a bare `MainViewMode`. Each non-storage
 * mode gets a newly created view model assigned to the home view model's `SelectedViewModel`. All
 * storage modes, and any parameter that yields no `MainViewMode`, share one lazily created
 * `StorageStartViewModel` kept in this command.
 */
using DD.classes;
using DD.ViewModels;
using DDCore;
using static DDCore.Localizer;
using Microsoft.Win32;
using System;
using System.Windows;

namespace DD.Commands
{
    public class SideViewCommand : BaseCommand
    {
        private readonly HomeViewModel viewModel;

        /// <summary>
        /// Created on first use and then reused, so the storage start page keeps its state across
        /// side menu switches for the life of this command.
        /// </summary>
        private StorageStartViewModel StorageStartVM { get; set; }

        public SideViewCommand (HomeViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute (object parameter)
        {
            // Defaults to storage, so a null or unrecognized parameter ends on the storage start
            // page.
            object mode = MainViewMode.mStorage;
            object o = null;
            var item = parameter as SideMenuItem;
            if (item != null)
            {
                mode = item.Type;
                o = item.RepresentedObject;
                // Clears the item's attached object after reading it, so a later click on the same
                // item passes null to the new view model.
                item.RepresentedObject = null;
            }

            if (parameter is MainViewMode)
                mode = parameter;

            if (mode is MainViewMode)
            {
                switch ((MainViewMode)mode)
                {
                    case MainViewMode.mStorage:
                    case MainViewMode.mStorageHW:
                    case MainViewMode.mStorageLV:
                    case MainViewMode.mStorageSSH:
                    case MainViewMode.mStorageO:
                    case MainViewMode.mStorageRaids:
                        break;
                    case MainViewMode.mBackup:
                        viewModel.SelectedViewModel = new BackupStartViewModel(viewModel, o);
                        return;
                    case MainViewMode.mSMART:
                        viewModel.SelectedViewModel = new SMARTViewModel(o);
                        return;
                    case MainViewMode.mCleaner:
                        viewModel.SelectedViewModel = new CleanUpStartViewModel(viewModel);
                        return;
                    case MainViewMode.mDuplicates:
                        viewModel.SelectedViewModel = new DuplicatesStartViewModel ();
                        return;
                    case MainViewMode.mGPRecovery:
                        viewModel.SelectedViewModel = new GPRStartViewModel(viewModel);
                        return;
                    case MainViewMode.mProtect:
                        // If the service check fails, the method returns and the previous
                        // selection stays unchanged.
                        if (!Utils.CheckServiceVailtActivity())
                            return;
                        viewModel.SelectedViewModel = new ProtectViewModel(o);
                        return;
                    case MainViewMode.mSession:
                        // Uses the parameterless constructor when no object was attached to the
                        // menu item.
                        viewModel.SelectedViewModel = o == null ? new SessionViewModel () : new SessionViewModel (o);
                        return;
                }
            }
            if (StorageStartVM == null)
            {
                StorageStartVM = new StorageStartViewModel(viewModel);
            }
            // The cast forces a reference comparison, so the property is assigned only when a
            // different object is selected; reselecting storage while it is already shown does
            // nothing.
            if (viewModel.SelectedViewModel != (object)StorageStartVM)
            {
                viewModel.SelectedViewModel = StorageStartVM;
            }
        }
    }
}
