/*
 * Holds one file entry's display strings and forwards rename, export, edit and delete requests to
 * callbacks its owner assigns. Until a callback is set, the matching request does nothing.
 */
using System;
using System.Windows.Input;

namespace ConverterPC.viewmodels
{
    internal class FileItemModel
    {
        public Action<FileItemModel, string>? FileNameChangedAction;
        public Action? ExportAction;
        public Action? EditAction;
        public Action<FileItemModel>? DeleteAction;

        private string _fileName;

        // Nombre del archivo
        public string FileName
        {
            get => _fileName;
            set
            {
                // The owner is notified only on a real change, so reassigning the same name does
                // not fire the callback.
                if (_fileName != value)
                {
                    _fileName = value;
                    FileNameChangedAction?.Invoke(this, _fileName);
                }
            }
        }

        public string ControllerImage { get; set; }

        // Fecha de creación
        public string CreationTime { get; set; }

        // Tamaño del archivo
        public string FileSize { get; set; }

        // Comando para exportar
        public ICommand ButtonExport => new CommandBase.RelayCommand(parm =>
        {
            ExportAction?.Invoke();
        });

        // Comando para editar
        public ICommand ButtonEdit => new CommandBase.RelayCommand(parm =>
        {
            EditAction?.Invoke();
        });

        // Comando para eliminar
        public ICommand ButtonDelete => new CommandBase.RelayCommand(parm =>
        {
            // The item passes itself, so one shared delete handler can tell which entry to remove.
            // Export and edit pass nothing.
            DeleteAction?.Invoke(this);
        });
    }

}
