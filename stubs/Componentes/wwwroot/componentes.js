// Browser side of the stand-ins in stubs/Componentes: the file drop zone and the Quill editor.
window.componentes = {
    zonaArrastre: function (zona) {
        zona.addEventListener('dragover', e => e.preventDefault());
        zona.addEventListener('drop', e => {
            e.preventDefault();
            const input = zona.querySelector('input[type=file]');
            input.files = e.dataTransfer.files;
            input.dispatchEvent(new Event('change', { bubbles: true }));
        });
    },
    crearEditor: function (editor, barra) {
        editor.quill = new Quill(editor, { modules: { toolbar: barra }, theme: 'snow' });
    },
    cargarHtml: function (editor, html) {
        editor.quill.clipboard.dangerouslyPasteHTML(html);
    },
    obtenerHtml: function (editor) {
        return editor.quill.root.innerHTML;
    }
};
