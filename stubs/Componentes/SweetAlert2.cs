// Stand-in for the CurrieTechnologies.Razor.SweetAlert2 package, which no registry here serves:
// the members the pages call, handed on to npm's sweetalert2 (window.Swal) in the browser.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.JSInterop;

namespace CurrieTechnologies.Razor.SweetAlert2
{
    public class SweetAlertService
    {
        /// <summary>
        /// Unset options are left out so that sweetalert2 keeps its own defaults for them.
        /// </summary>
        private static readonly JsonSerializerOptions opciones = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
        };

        private readonly IJSRuntime js;

        public SweetAlertService(IJSRuntime js)
        {
            this.js = js;
        }

        public Task<SweetAlertResult> FireAsync(string title, string text, SweetAlertIcon icon)
        {
            return FireAsync(new SweetAlertOptions { Title = title, Text = text, Icon = icon });
        }

        /// <summary>
        /// Completes when the dialog closes: by a button, the close button or its timer.
        /// </summary>
        public async Task<SweetAlertResult> FireAsync(SweetAlertOptions settings)
        {
            return await js.InvokeAsync<SweetAlertResult>("Swal.fire", JsonSerializer.SerializeToElement(settings, opciones));
        }

        public async Task ShowLoadingAsync()
        {
            await js.InvokeVoidAsync("Swal.showLoading");
        }

        public async Task HideLoadingAsync()
        {
            await js.InvokeVoidAsync("Swal.hideLoading");
        }

        public async Task CloseAsync()
        {
            await js.InvokeVoidAsync("Swal.close");
        }
    }

    public class SweetAlertOptions
    {
        public SweetAlertPosition? Position { get; set; }
        public SweetAlertIcon? Icon { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public bool? ShowCancelButton { get; set; }
        public bool? ShowConfirmButton { get; set; }
        public bool? ShowCloseButton { get; set; }
        public int? Timer { get; set; }
    }

    public class SweetAlertResult
    {
        public bool IsConfirmed { get; set; }
    }

    public enum SweetAlertIcon
    {
        Success,
        Error,
        Warning,
        Info,
        Question
    }

    public enum SweetAlertPosition
    {
        Center
    }
}
