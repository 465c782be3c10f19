/*
 * Lets a signed-in applicant see the curriculum already on file and replace it with a PDF. On
 * first load the page fetches the current file through the API service. When a file name comes
 * back, it shows the file's date, a link and an embedded preview. Picking a file runs
 * OnInputFileChange, which checks the type, packs the files into a multipart form, asks for
 * confirmation and posts it. It then fetches the curriculum again so the same render paths show
 * the new file; Farch, TieneCurriculum and ErrorText are the state shared between the loaders and
 * the markup builder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using convoview.Auxiliar;
using CurrieTechnologies.Razor.SweetAlert2;
using convoview.Services;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Components.Rendering;
using Toolbelt.Blazor.FileDropZone;

namespace convoview.Pages
{
    /// <summary>
    /// The page has two routes; idConvo is set only when the applicant arrives through
    /// /upload/{idConvo}, and only then are they sent on to that call's details after an upload.
    /// </summary>
    [Authorize]
    [Route("/upload")]
    [Route("/upload/{idConvo}")]
    public class Upload : ComponentBase
    {
        [Inject]
        private NavigationManager navigationManager { get; set; }
        /// <summary>
        /// Replaced by GetCurriculum's result in OnInitializedAsync and after a confirmed upload,
        /// so the rendered date, link and preview come from whatever the latest fetch returned.
        /// </summary>
        [Inject]
        private FArchivos Farch { get; set; }
        [Inject]
        private SweetAlertService swal { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// All HTTP goes through this service, which keeps only the path and query of the absolute
        /// URLs written below and sends them to its client's base address.
        /// </summary>
        [Inject]
        private IApiConvo api { get; set; }
        [Inject]
        private ILogger<Upload> Logger { get; set; }
        [Parameter]
        public string idConvo { get; set; }

        /// <summary>
        /// Scoped-CSS attribute added to each element this builder emits and also written by hand
        /// inside the drop-zone heading markup, so both copies must hold the same value for the
        /// isolated styles to match.
        /// </summary>
        private const string CssScope = "b-l1m8w7xfdu";

        List<IBrowserFile> loadedFiles = new();

        /// <summary>
        /// 15 × 1024 × 1024 = 15,728,640 bytes. OpenReadStream throws for a larger file, and that
        /// file is then recorded with ErrorCode 6 and the user is told of the limit.
        /// </summary>
        long maxFileSize = 1024 * 1024 * 15;
        /// <summary>
        /// Passed to GetMultipleFiles as the largest number of files one selection may carry.
        /// </summary>
        int maxAllowedFiles = 3;

        bool isLoading;
        /// <summary>
        /// Each attempted file name is appended before its stream is opened, including ones that
        /// then fail; nothing clears it, so it grows across selections.
        /// </summary>
        List<File> files = new();
        /// <summary>
        /// Holds only failures, one ErrorCode 6 entry per file whose stream could not be opened;
        /// cleared at the start of each selection.
        /// </summary>
        List<UploadResult> uploadResults = new();
        IBrowserFile SelectedFile;
        /// <summary>
        /// Placeholder text shown while nothing has been picked.
        /// </summary>
        string SelectedFileName => SelectedFile?.Name ?? "Seleccione un archivo";

        /// <summary>
        /// Name taken from args.File; it is the name the confirmation dialog shows.
        /// </summary>
        string FName = "";
        string ErrorText = "";
        /// <summary>
        /// Set when a fetch returns a non-null FileName and gates the header bar and the PDF
        /// preview; nothing in this page sets it back to false.
        /// </summary>
        bool TieneCurriculum;

        /// <summary>
        /// Builds the markup by hand: each sequence number belongs to one source position, and the
        /// two conditional blocks use ranges 6–23 and 38–52 that no other branch reuses, so the
        /// diff can match nodes when TieneCurriculum flips.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", "Hoja de vida");
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "h-100 d-flex flex-column");
            builder.AddAttribute(5, CssScope);

            if (TieneCurriculum)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex justify-content-between mb-4");
                builder.AddAttribute(8, CssScope);

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, CssScope);
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, CssScope);
                builder.AddMarkupContent(13, "Últma modificación: ");
                // MarcTemp is shown as the API delivered it, with no formatting applied here.
                builder.AddContent(14, Farch.MarcTemp);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(15, "\r\n            ");

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, CssScope);
                builder.OpenElement(18, "a");
                // Opens the stored file in a new browser tab.
                builder.AddAttribute(19, "href", Farch.FileURL);
                builder.AddAttribute(20, "class", "btn btn-warning custom px-3");
                builder.AddAttribute(21, "target", "_blank");
                builder.AddAttribute(22, CssScope);
                builder.AddContent(23, "Ver hoja de vida");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row flex-grow-1");
            builder.AddAttribute(26, CssScope);

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-lg-6 col-xl-5");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, CssScope);

            // This fragment is run on its own builder inside FileDropZone, so its sequence numbers
            // 35–37 only need to be unique within it.
            RenderFragment dropZoneContent = zoneBuilder =>
            {
                zoneBuilder.AddMarkupContent(35, "<h5 b-l1m8w7xfdu>Cargar nueva hoja de vida</h5>\r\n                ");
                zoneBuilder.OpenComponent<InputFile>(36);
                // Created against this component, so Blazor re-renders the page after the
                // handler's task completes; that is how a fresh upload appears without a
                // StateHasChanged call.
                zoneBuilder.AddAttribute(37, "OnChange",
                    EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChange));
                zoneBuilder.CloseComponent();
            };

            builder.OpenComponent<FileDropZone>(32);
            builder.AddAttribute(33, "class", "drop-zone bg-light");
            builder.AddAttribute(34, "ChildContent", dropZoneContent);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            if (TieneCurriculum)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "col");
                builder.AddAttribute(40, CssScope);
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "border-0 h-100");
                builder.AddAttribute(43, CssScope);
                builder.OpenElement(44, "embed");
                // FileName holds the same URL as FileURL, copied in GetCurriculum, so the preview
                // and the link point at one file.
                builder.AddAttribute(45, "src", Farch.FileName);
                builder.AddAttribute(46, "type", "application/pdf");
                builder.AddAttribute(47, "frameBorder", "0");
                builder.AddAttribute(48, "scrolling", "auto");
                builder.AddAttribute(49, "height", "100%");
                builder.AddAttribute(50, "width", "100%");
                builder.AddAttribute(51, "style", "min-height: 400px");
                builder.AddAttribute(52, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once per page instance; the loading dialog covers the screen while the curriculum
        /// is fetched and is closed once GetCurriculum returns.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //hoja de vida actualmente en curso
            await swal.ShowLoadingAsync();
            Farch = await GetCurriculum();
            // GetCurriculum copies FileURL into FileName on success, so this check passes when the
            // API returned a URL for the file.
            if (Farch.FileName != null)
            {
                TieneCurriculum = true;
            }
            await swal.CloseAsync();
        }

        /// <summary>
        /// Fetches the signed-in applicant's curriculum: on an API error it sets ErrorText and
        /// returns a new FArchivos; otherwise it turns the data member of the Respuesta envelope
        /// back into text, parses it with Newtonsoft into FArchivos and copies FileURL into
        /// FileName for the embed and the callers' checks.
        /// </summary>
        private async Task<FArchivos> GetCurriculum()
        {
            FArchivos farch = new FArchivos();
            // Only the path /apiconvo/api/curriculum matters here, since the service puts it on
            // its own base address.
            var response = await api.Get<Token, Respuesta>("https://convocatorias.example/apiconvo/api/curriculum");
            if (response.Error)
            {
                ErrorText = "No se pudo cargar su hoja de vida";
                return new FArchivos();
            }
            else
            {
                farch = JsonConvert.DeserializeObject<FArchivos>(response.Response.data.ToString());
                farch.FileName = farch.FileURL;
            }
            return farch;
        }
        /* metodo para cargar archivo microservicio */
        private async Task OnInputFileChange(InputFileChangeEventArgs args)
        {
            // Per-selection reset: earlier failures are forgotten and the error text is cleared
            // before any check runs.
            FName = args.File.Name;
            Logger.LogInformation("file -> " + FName);
            // SelectedFile is still the previous pick at this point, so this logs that name, or
            // the placeholder on the first selection.
            Logger.LogInformation("file -> " + SelectedFileName);
            SelectedFile = args.File;
            ErrorText = "";
            uploadResults.Clear();

            // Only the MIME type the browser reports is checked, not the extension or the bytes; a
            // refused file leaves the form unbuilt and nothing is sent.
            if (!args.File.ContentType.StartsWith("application/pdf"))
            {
                await swal.FireAsync("Formato de archivo incorrecto", "Solo se permite archivo con formato PDF",
                    SweetAlertIcon.Warning);
                return;
            }
            /* Fin de validaciones iniciales */
            var uploadedFile = false;

            // One form for the whole selection; it holds every StreamContent added to it, and
            // disposing it in the finally block also disposes those parts and their browser file
            // streams.
            var content = new MultipartFormDataContent();

            try
            {
                foreach (var file in args.GetMultipleFiles(this.maxAllowedFiles))
                {
                    // A name that already has an UploadResult, which only a failed add creates, is
                    // skipped for the rest of this selection; each selection starts with none. Each
                    // name is added at most once, so SingleOrDefault does not meet duplicates.
                    if (uploadResults.SingleOrDefault(
                        f => f.FileName == file.Name) is null)
                    {
                        try
                        {
                            // Recorded before OpenReadStream is called, so a file that then fails
                            // still appears in this list.
                            files.Add(new File
                            {
                                Name = file.Name,
                            });

                            // OpenReadStream enforces maxFileSize: a 20 MB file, 20,971,520 bytes,
                            // exceeds 15,728,640, throws here and goes to the catch while the loop
                            // moves on to the next file.
                            var fileContent =
                                new StreamContent(
                                    file.OpenReadStream(this.maxFileSize));
                            fileContent.Headers.ContentType =
                                new MediaTypeHeaderValue(file.ContentType);

                            // Each file becomes a part named Archivos, passed with its quotes
                            // already in the string, carrying the file's own name.
                            content.Add(
                                content: fileContent,
                                name: "\"Archivos\"",
                                fileName: file.Name);

                            // At least one part is now in the form, which is what lets the
                            // confirmation step run.
                            uploadedFile = true;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogInformation(
                                "{FileName} not uploaded (Err: 6): {Message}",
                                file.Name, ex.Message);

                            // This entry makes the check above skip any later file with the same
                            // name in this selection.
                            this.uploadResults.Add(
                                new UploadResult
                                {
                                    FileName = file.Name,
                                    ErrorCode = 6,
                                });
                            // Any exception while opening or adding the stream lands here, and the
                            // dialog always names the 15 MB limit.
                            await swal.FireAsync("Archivo no cargado", "Solo se permite archivo de hasta 15 MB",
                                SweetAlertIcon.Warning);
                        }
                    }
                }

                // If every file failed, no dialog opens, nothing is posted and the form is only
                // disposed.
                if (uploadedFile)
                {
                    // FName is HTML-encoded because the Html option renders markup, so a name such
                    // as a<b>.pdf appears as plain text.
                    SweetAlertOptions alertOptions = new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Question,
                        Title = "Cargar hoja de vida",
                        Html = "<p>¿Está seguro de subir el archivo?</p>" + WebUtility.HtmlEncode(FName),
                        ConfirmButtonText = "Aceptar",
                        CancelButtonText = "Cancelar",
                        ShowCancelButton = true,
                        ShowConfirmButton = true,
                    };
                    SweetAlertResult result = await swal.FireAsync(alertOptions);
                    if (result.IsConfirmed)
                    {   /*Envío de Archivo*/
                        // Posts the form through the injected client; only the wrapper's error
                        // flag is used, not the Respuesta body.
                        var response = await api.PostUpload<Token, Respuesta>("https://convocatorias.example/apiconvo/api/curriculum/upload", content);
                        if (response.Error)
                        {
                            // ObtenerMensajeError supplies the text for the error dialog; the page
                            // then returns with Farch and TieneCurriculum as they were.
                            var mensajeError = await response.ObtenerMensajeError();
                            await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                            return;
                        }
                        SweetAlertOptions alertOptions2 = new SweetAlertOptions
                        {
                            Position = SweetAlertPosition.Center,
                            Icon = SweetAlertIcon.Success,
                            Title = "Archivo cargado",
                            Text = "El archivo se ha cargado correctamente",
                            ShowConfirmButton = true,
                        };
                        // The refresh runs only if this dialog is confirmed; dismissing it leaves
                        // the old curriculum on screen until the page loads again.
                        result = await swal.FireAsync(alertOptions2);
                        if (result.IsConfirmed)
                        {
                            /*Se luce la hoja de vida nueva */
                            await swal.ShowLoadingAsync();
                            Farch = await GetCurriculum();
                            await swal.CloseAsync();
                            if (Farch.FileName != null)
                            {
                                TieneCurriculum = true;
                                // Only the /upload/{idConvo} route goes on to the detail page
                                // after the info dialog.
                                if (idConvo != null)
                                {
                                    SweetAlertOptions alertOptions3 = new SweetAlertOptions
                                    {
                                        Position = SweetAlertPosition.Center,
                                        Icon = SweetAlertIcon.Info,
                                        Title = "Ahora debe postularse",
                                        Text = "Ya ha cargado la hoja de vida, ahora deberá postularse a la plaza de su interés",
                                        ShowConfirmButton = true,
                                    };
                                    await swal.FireAsync(alertOptions3);
                                    // forceLoad false keeps navigation inside the app, and replace
                                    // false keeps this page in the history so Back returns here.
                                    navigationManager.NavigateTo("/detalles/" + idConvo, false, false);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return after an API error and any
                // exception, so the opened file streams are released.
                content.Dispose();
            }
        }

        /// <summary>
        /// Looks up the entry for fileName, or takes a new UploadResult when there is none; if it
        /// is not marked Uploaded, logs error 5 and sets ErrorCode 5 on that object, which for a
        /// found entry changes the one held in the list.
        /// </summary>
        private static bool FileUpload(
            IList<UploadResult> uploadResults, string fileName, ILogger<Upload> logger,
            out UploadResult result)
        {
            result = uploadResults.SingleOrDefault(
                f => f.FileName == fileName) ?? new UploadResult();

            if (!result.Uploaded)
            {
                logger.LogInformation(
                        "{FileName} not uploaded (Err: 5)", fileName);

                result.ErrorCode = 5;
            }

            return result.Uploaded;
        }

        /// <summary>
        /// Holds just a file name for the files list.
        /// </summary>
        private class File
        {
            public string Name { get; set; }
        }
    }
}
