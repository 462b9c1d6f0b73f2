/*
 * Picks the content view that renders each Documento in a MAUI templated list, based on its
 * Categoria string. The constructor builds four templates, which every OnSelectTemplate call
 * reuses; items that aren't a Documento, or whose category matches none of the four strings, get
 * null.
 */
using System;
using EvvoVan.Models;
using Microsoft.Maui.Controls;

namespace EvvoVan.Controls.Documentos;

internal class DocumentosTemplateSelector : DataTemplateSelector
{
    readonly DataTemplate certificadoIRPFDataTemplate;

    readonly DataTemplate docEmpresaDataTemplate;

    readonly DataTemplate docPersonalDataTemplate;

    readonly DataTemplate nominasDataTemplate;

    EvvoVan.Helpers.FuncionesGlobales fg = new EvvoVan.Helpers.FuncionesGlobales();

    public DocumentosTemplateSelector()
    {
        try
        {
            // If a constructor here throws, the catch leaves that template and any after it null,
            // so their categories then resolve to null.
            certificadoIRPFDataTemplate = new DataTemplate(typeof(CertificadoIRPFContentView));
            docEmpresaDataTemplate = new DataTemplate(typeof(DocEmpresaContentView));
            docPersonalDataTemplate = new DataTemplate(typeof(DocPersonalContentView));
            nominasDataTemplate = new DataTemplate(typeof(NominasContentView));
        }
        catch (Exception ex)
        {
        }
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        try
        {
            Documento? documento = item as Documento;
            if(documento == null)
                return null;

            // String == is ordinal and case-sensitive, so "nominas" matches nothing and falls
            // through to null.
            if (documento.Categoria == "NOMINAS")
                return nominasDataTemplate;
            else if (documento.Categoria == "CERTIFICADOIRPF")
                return certificadoIRPFDataTemplate;
            else if (documento.Categoria == "DOCEMPRESA")
                return docEmpresaDataTemplate;
            else if (documento.Categoria == "DOCPERSONAL")
                return docPersonalDataTemplate;
        }
        catch (Exception ex)
        {
        }

        // Reached when no category matched or an exception was swallowed.
        return null;
    }
}
