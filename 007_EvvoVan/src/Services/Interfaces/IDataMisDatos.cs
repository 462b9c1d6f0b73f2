/*
 * Declares the profile contract for a candidate or worker: general data, studies, experience,
 * languages, classification, CV, image, IRPF data, clothing and certificates. Most members take
 * BBDD first and return either an ObservableCollection ready for binding or a string reply, and
 * lookup lists share the ClaseGenerica type. Edit screens pair lookups with an add, update and
 * delete triple: GetNivelesEstudio and GetTitulaciones(Nivel) supply choices for an Estudio, which
 * AddEstudio or UpdateEstudio take whole and DeleteEstudio removes by its int code.
 */
using EvvoVan.Models;
using System.Collections.ObjectModel;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataMisDatos
    {
        /// <summary>
        /// GetHayVestuario, GetHaySolicitudes, GetVestuario and UpdateVestuario take no BBDD,
        /// Empresa or candidate code, unlike the rest.
        /// </summary>
        Task<bool> GetHayVestuario();
        Task<bool> GetHaySolicitudes();
        Task<bool> GetHayDatosIRPF(string BBDD, int empresa, int codigo);
        /// <summary>
        /// BBDD is optional here, defaults to the empty string and comes last rather than first.
        /// </summary>
        Task<string> DeleteUsuario(int Empresa, int CodCandidato, string BBDD = "");
        Task<string> DeleteImagen(string BBDD, int Empresa, long Candidato);
        Task<string> GetCargarImagen(string NombreImage, string Adjunto);
        /// <summary>
        /// Candidate codes are long in these members, while GetDatosIRPF and GetDatosGenerales take
        /// an int Codigo.
        /// </summary>
        Task<ObservableCollection<Estudio>> GetEstudios(string BBDD, int Empresa, long Candidato);
        Task<ObservableCollection<ClaseGenerica>> GetNivelesEstudio(string BBDD);
        Task<ObservableCollection<ClaseGenerica>> GetTitulaciones(string BBDD, string Nivel);
        Task<string> AddEstudio(string BBDD, Estudio Estudio);
        Task<string> UpdateEstudio(string BBDD, Estudio Estudio);
        Task<string> DeleteEstudio(string BBDD, int CodEstudio);
        Task<ObservableCollection<Experiencia>> GetExperiencia(string BBDD, int Empresa, long Candidato);
        Task<ObservableCollection<ClaseGenerica>> GetETTs(string BBDD);
        Task<string> AddExperiencia(string BBDD, Experiencia Experiencia);
        Task<string> UpdateExperiencia(string BBDD, Experiencia Experiencia);
        Task<string> DeleteExperiencia(string BBDD, int CodExperiencia);
        Task<ObservableCollection<Vestuario>> GetVestuario();
        Task<string> UpdateVestuario(Vestuario vestuario);
        Task<DatosIRPF> GetDatosIRPF(string BBDD, int Empresa, int Codigo);
        Task<bool> GetTrabajadorConFirmaDigitalAvanzada(string bbdd, int empresa, int codigo);
        Task<Candidato> GetDatosGenerales(string BBDD, int Empresa, int Codigo);
        /// <summary>
        /// soloNifNie is optional and false unless the caller sets it.
        /// </summary>
        Task<ObservableCollection<ClaseGenerica>> GetTipoIdenti(string BBDD, bool soloNifNie = false);
        Task<ObservableCollection<ClaseGenerica>> GetPaises(string BBDD);
        Task<ObservableCollection<ClaseGenerica>> GetNivelesFormativos(string BBDD);
        /// <summary>
        /// Keyed by a CodigoPostal string rather than by a numeric code.
        /// </summary>
        Task<ObservableCollection<ClaseGenerica>> GetMunicipios(string BBDD, string CodigoPostal);
        Task<ObservableCollection<ClaseGenerica>> GetProvincias(string BBDD);
        /// <summary>
        /// Empresa is a short here, while every other member takes an int.
        /// </summary>
        Task<ObservableCollection<ClaseGenerica>> GetCentros(string BBDD, short Empresa);
        /// <summary>
        /// bPropagaNumSS is required and has no default.
        /// </summary>
        Task<string> UpdateDatosGenerales(string BBDD, Candidato Candidato, bool bPropagaNumSS);
        /// <summary>
        /// Needs the codes together with PIN, Password and TokenAcceso, plus the caller's IP and
        /// Usuario.
        /// </summary>
        Task<string> UpdateDatosIRPF(string BBDD, int Empresa, int Codigo, int Trabajador, string PIN, string Password, string TokenAcceso, string IP, string Usuario, DatosIRPF DatosIRPF);
        /// <summary>
        /// TipoIdentificador defaults to -1, the same default used for optional codes in
        /// IDataOfertas and IDataParamWeb.
        /// </summary>
        Task<string> CompruebaNIFDuplicado(string BBDD, int Empresa, long Candidato, string NIF, int TipoIdentificador = -1);
        Task<string> CompruebaNumSSDuplicado(string BBDD, int Empresa, long Candidato, string NumSS);
        Task<string> UpdateImagenCandidato(ImagenPerfil imagen);
        Task<CurriculumPDF> GetCV(string BBDD, int Empresa, long Candidato);
        Task<string> UpdateCV(string BBDD, int Empresa, long Candidato, CurriculumPDF Curriculum, string Usuario);
        Task<string> GetTextoCV(string BBDD, int Empresa, string NombreFichero, string CV);
        /// <summary>
        /// Returns a nullable Clasificacion, so callers must handle null.
        /// </summary>
        Task<Clasificacion?> GetClasificacion(string BBDD, int Empresa, long Candidato);
        Task<string> UpdateClasificacion(string BBDD, Clasificacion clasificacion);
        Task<ObservableCollection<ClaseGenerica>> GetAreasFuncionales(string BBDD);
        Task<ObservableCollection<ClaseGenerica>> GetSectores(string BBDD);
        Task<ObservableCollection<ClaseGenerica>> GetPuestos(string BBDD);
        Task<ObservableCollection<ClaseGenerica>> GetNivelesExperiencia(string BBDD);
        /// <summary>
        /// Two GetIdiomas overloads: with only BBDD it returns the ClaseGenerica lookup; with
        /// Empresa and Candidato it returns that candidate's Idioma records.
        /// </summary>
        Task<ObservableCollection<ClaseGenerica>> GetIdiomas(string BBDD);
        Task<ObservableCollection<Idioma>> GetIdiomas(string BBDD, int Empresa, long Candidato);
        Task<string> AddIdioma(string BBDD, Idioma Idioma);
        Task<string> UpdateIdioma(string BBDD, Idioma Idioma);
        /// <summary>
        /// Deletes by an int ID, like DeleteEstudio and DeleteExperiencia.
        /// </summary>
        Task<string> DeleteIdioma(string BBDD, int ID);
        Task<bool> GetEnvioPINFirmaViaEmail(string BBDD, int Empresa);
        Task<string> NuevoCertificado(string BBDD, int Empresa, int Trabajador, string Usuario, string Clave);
        Task<bool> GetTienePFX(string BBDD, int Empresa, int Trabajador);
        Task<ObservableCollection<ContratoActivo>> GetContratosActivos(string BBDD, int empresa, int trabajador);
        Task<bool> GetCertificadoDiscapacidadObligatorio(string BBDD, int Empresa);
        Task<ObservableCollection<ClaseGenerica>> GetSiglas(string BBDD);
    }
}
