namespace SyvoRio {
    using System;
    
    
    public partial class ApplicationStrings {
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacing_Double {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacing_Double", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacing_Exactly {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacing_Exactly", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacing_LineAndAHalf {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacing_LineAndAHalf", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacing_Multiple {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacing_Multiple", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacing_Single {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacing_Single", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_LineSpacingAt {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_LineSpacingAt", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_RightIndentation {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_RightIndentation", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_Spacing {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_Spacing", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_SpacingAfter {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_SpacingAfter", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_SpacingBefore {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_SpacingBefore", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_TextAlignment_Center {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_TextAlignment_Center", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_TextAlignment_Justify {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_TextAlignment_Justify", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_TextAlignment_Left {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_TextAlignment_Left", resourceCulture);
            }
        }
        
        public static string Documents_ParagraphPropertiesDialog_TextAlignment_Right {
            get {
                return ResourceManager.GetString("Documents_ParagraphPropertiesDialog_TextAlignment_Right", resourceCulture);
            }
        }
        
        public static string Documents_RadRichTextBox_ContinueToNextCommentFromBeginningOfDocument {
            get {
                return ResourceManager.GetString("Documents_RadRichTextBox_ContinueToNextCommentFromBeginningOfDocument", resourceCulture);
            }
        }
        
        public static string Documents_RadRichTextBox_ContinueToPreviousCommentFromEndOfDocument {
            get {
                return ResourceManager.GetString("Documents_RadRichTextBox_ContinueToPreviousCommentFromEndOfDocument", resourceCulture);
            }
        }
        
        public static string Documents_RadRichTextBox_FinishedSpellChecking {
            get {
                return ResourceManager.GetString("Documents_RadRichTextBox_FinishedSpellChecking", resourceCulture);
            }
        }
        
        public static string Documents_RadRichTextBox_HyperlinkToolTipFormatString {
            get {
                return ResourceManager.GetString("Documents_RadRichTextBox_HyperlinkToolTipFormatString", resourceCulture);
            }
        }
        
        public static string Documents_SaveCommand_UnableToSaveFile {
            get {
                return ResourceManager.GetString("Documents_SaveCommand_UnableToSaveFile", resourceCulture);
            }
        }
        
        public static string Documents_SaveCommand_UnsupportedFileFormat {
            get {
                return ResourceManager.GetString("Documents_SaveCommand_UnsupportedFileFormat", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_AddToDictionary {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_AddToDictionary", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_Change {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_Change", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_Header {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_Header", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_IgnoreAll {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_IgnoreAll", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_NotInDictionary {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_NotInDictionary", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_SpellingCheckIsComplete {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_SpellingCheckIsComplete", resourceCulture);
            }
        }
        
        public static string Documents_SpellCheckingDialog_Suggestions {
            get {
                return ResourceManager.GetString("Documents_SpellCheckingDialog_Suggestions", resourceCulture);
            }
        }
        
        public static string Documents_TableAndCellPadding_AllTheSame {
            get {
                return ResourceManager.GetString("Documents_TableAndCellPadding_AllTheSame", resourceCulture);
            }
        }
        
        public static string Documents_TableAndCellPadding_Bottom {
            get {
                return ResourceManager.GetString("Documents_TableAndCellPadding_Bottom", resourceCulture);
            }
        }
        
        public static string Documents_TableAndCellPadding_Left {
            get {
                return ResourceManager.GetString("Documents_TableAndCellPadding_Left", resourceCulture);
            }
        }
        
        public static string Documents_TableAndCellPadding_Right {
            get {
                return ResourceManager.GetString("Documents_TableAndCellPadding_Right", resourceCulture);
            }
        }
        
        public static string Documents_TableAndCellPadding_Top {
            get {
                return ResourceManager.GetString("Documents_TableAndCellPadding_Top", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_All {
            get {
                return ResourceManager.GetString("Documents_TableBorders_All", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_ApplyBordersText {
            get {
                return ResourceManager.GetString("Documents_TableBorders_ApplyBordersText", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_Box {
            get {
                return ResourceManager.GetString("Documents_TableBorders_Box", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_Custom {
            get {
                return ResourceManager.GetString("Documents_TableBorders_Custom", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_Grid {
            get {
                return ResourceManager.GetString("Documents_TableBorders_Grid", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_None {
            get {
                return ResourceManager.GetString("Documents_TableBorders_None", resourceCulture);
            }
        }
        
        public static string Documents_TableBorders_Setting {
            get {
                return ResourceManager.GetString("Documents_TableBorders_Setting", resourceCulture);
            }
        }
        
        public static string Documents_TableBordersDialog_CellBorders {
            get {
                return ResourceManager.GetString("Documents_TableBordersDialog_CellBorders", resourceCulture);
            }
        }
        
        public static string Documents_TableBordersDialog_Header {
            get {
                return ResourceManager.GetString("Documents_TableBordersDialog_Header", resourceCulture);
            }
        }
        
        public static string Documents_TableBordersDialog_TableBorders {
            get {
                return ResourceManager.GetString("Documents_TableBordersDialog_TableBorders", resourceCulture);
            }
        }
        
        public static string Documents_TableBorderSelector_AutomaticColorName {
            get {
                return ResourceManager.GetString("Documents_TableBorderSelector_AutomaticColorName", resourceCulture);
            }
        }
        
        public static string Documents_TableBorderSelector_Color {
            get {
                return ResourceManager.GetString("Documents_TableBorderSelector_Color", resourceCulture);
            }
        }
        
        public static string Documents_TableBorderSelector_Preview {
            get {
                return ResourceManager.GetString("Documents_TableBorderSelector_Preview", resourceCulture);
            }
        }
        
        public static string Documents_TableBorderSelector_Style {
            get {
                return ResourceManager.GetString("Documents_TableBorderSelector_Style", resourceCulture);
            }
        }
        
        public static string Documents_TableBorderSelector_Width {
            get {
                return ResourceManager.GetString("Documents_TableBorderSelector_Width", resourceCulture);
            }
        }
        
        public static string Documents_TableCellBorders_ApplyBordersText {
            get {
                return ResourceManager.GetString("Documents_TableCellBorders_ApplyBordersText", resourceCulture);
            }
        }
        
        public static string Documents_TableCellBorders_Box {
            get {
                return ResourceManager.GetString("Documents_TableCellBorders_Box", resourceCulture);
            }
        }
        
        public static string Documents_TableCellBorders_Custom {
            get {
                return ResourceManager.GetString("Documents_TableCellBorders_Custom", resourceCulture);
            }
        }
        
        public static string Documents_TableCellBorders_None {
            get {
                return ResourceManager.GetString("Documents_TableCellBorders_None", resourceCulture);
            }
        }
        
        public static string Documents_TableCellBorders_Setting {
            get {
                return ResourceManager.GetString("Documents_TableCellBorders_Setting", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_Background {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_Background", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_CellPaddings {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_CellPaddings", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_Color {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_Color", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_TextAlignment {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_TextAlignment", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_TextAlignment_Center {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_TextAlignment_Center", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_TextAlignment_Justified {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_TextAlignment_Justified", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_TextAlignment_Left {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_TextAlignment_Left", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_TextAlignment_Right {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_TextAlignment_Right", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_VerticalAlignment {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_VerticalAlignment", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_VerticalAlignment_Bottom {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_VerticalAlignment_Bottom", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_VerticalAlignment_Middle {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_VerticalAlignment_Middle", resourceCulture);
            }
        }
        
        public static string Documents_TableCellProperties_VerticalAlignment_Top {
            get {
                return ResourceManager.GetString("Documents_TableCellProperties_VerticalAlignment_Top", resourceCulture);
            }
        }
        
        public static string Documents_TableProperties_DefaultCellPaddings {
            get {
                return ResourceManager.GetString("Documents_TableProperties_DefaultCellPaddings", resourceCulture);
            }
        }
        
        public static string Documents_TableProperties_DefaultCellSpacing {
            get {
                return ResourceManager.GetString("Documents_TableProperties_DefaultCellSpacing", resourceCulture);
            }
        }
        
        public static string Documents_TableProperties_SpacingBetweenCells {
            get {
                return ResourceManager.GetString("Documents_TableProperties_SpacingBetweenCells", resourceCulture);
            }
        }
        
        public static string Documents_TablePropertiesDialog_Cell {
            get {
                return ResourceManager.GetString("Documents_TablePropertiesDialog_Cell", resourceCulture);
            }
        }
        
        public static string Documents_TablePropertiesDialog_Column {
            get {
                return ResourceManager.GetString("Documents_TablePropertiesDialog_Column", resourceCulture);
            }
        }
        
        public static string Documents_TablePropertiesDialog_Header {
            get {
                return ResourceManager.GetString("Documents_TablePropertiesDialog_Header", resourceCulture);
            }
        }
        
        public static string Documents_TablePropertiesDialog_Table {
            get {
                return ResourceManager.GetString("Documents_TablePropertiesDialog_Table", resourceCulture);
            }
        }
        
        public static string Documents_TableSizePicker_InsertTable {
            get {
                return ResourceManager.GetString("Documents_TableSizePicker_InsertTable", resourceCulture);
            }
        }
        
        public static string Documents_TableSizePicker_TableSize {
            get {
                return ResourceManager.GetString("Documents_TableSizePicker_TableSize", resourceCulture);
            }
        }
        
        public static string DossierIncomplet {
            get {
                return ResourceManager.GetString("DossierIncomplet", resourceCulture);
            }
        }
        
        public static string Double {
            get {
                return ResourceManager.GetString("Double", resourceCulture);
            }
        }
        
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        public static string Du {
            get {
                return ResourceManager.GetString("Du", resourceCulture);
            }
        }
        
        public static string DureeRelais {
            get {
                return ResourceManager.GetString("DureeRelais", resourceCulture);
            }
        }
        
        public static string Each {
            get {
                return ResourceManager.GetString("Each", resourceCulture);
            }
        }
        
        public static string Echeance {
            get {
                return ResourceManager.GetString("Echeance", resourceCulture);
            }
        }
        
        public static string Echeance_ {
            get {
                return ResourceManager.GetString("Echeance_", resourceCulture);
            }
        }
        
        public static string Echeance__ {
            get {
                return ResourceManager.GetString("Echeance__", resourceCulture);
            }
        }
        
        public static string Echeance2 {
            get {
                return ResourceManager.GetString("Echeance2", resourceCulture);
            }
        }
        
        public static string EcheanceDepasse {
            get {
                return ResourceManager.GetString("EcheanceDepasse", resourceCulture);
            }
        }
        
        public static string EcheanceEmpechement {
            get {
                return ResourceManager.GetString("EcheanceEmpechement", resourceCulture);
            }
        }
        
        public static string Echeances {
            get {
                return ResourceManager.GetString("Echeances", resourceCulture);
            }
        }
        
        public static string EcheanceSecourisme {
            get {
                return ResourceManager.GetString("EcheanceSecourisme", resourceCulture);
            }
        }
        
        public static string Echelon {
            get {
                return ResourceManager.GetString("Echelon", resourceCulture);
            }
        }
        
        public static string EditButton {
            get {
                return ResourceManager.GetString("EditButton", resourceCulture);
            }
        }
        
        public static string EditDetailButton {
            get {
                return ResourceManager.GetString("EditDetailButton", resourceCulture);
            }
        }
        
        public static string EditHorairePeriodeButton {
            get {
                return ResourceManager.GetString("EditHorairePeriodeButton", resourceCulture);
            }
        }
        
        public static string EditorModeSwitch {
            get {
                return ResourceManager.GetString("EditorModeSwitch", resourceCulture);
            }
        }
        
        public static string EditPersonneButton {
            get {
                return ResourceManager.GetString("EditPersonneButton", resourceCulture);
            }
        }
        
        public static string Educatrice {
            get {
                return ResourceManager.GetString("Educatrice", resourceCulture);
            }
        }
        
        public static string EducatriceRatio {
            get {
                return ResourceManager.GetString("EducatriceRatio", resourceCulture);
            }
        }
        
        public static string EducatriceRequise {
            get {
                return ResourceManager.GetString("EducatriceRequise", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string EmailAbonnement {
            get {
                return ResourceManager.GetString("EmailAbonnement", resourceCulture);
            }
        }
        
        public static string EmailActif {
            get {
                return ResourceManager.GetString("EmailActif", resourceCulture);
            }
        }
        
        public static string EmailLabel {
            get {
                return ResourceManager.GetString("EmailLabel", resourceCulture);
            }
        }
        
        public static string EmailResetPassword {
            get {
                return ResourceManager.GetString("EmailResetPassword", resourceCulture);
            }
        }
        
        public static string EmailTemplate {
            get {
                return ResourceManager.GetString("EmailTemplate", resourceCulture);
            }
        }
        
        public static string Embauche {
            get {
                return ResourceManager.GetString("Embauche", resourceCulture);
            }
        }
        
        public static string Empechement {
            get {
                return ResourceManager.GetString("Empechement", resourceCulture);
            }
        }
        
        public static string EmpechementDate {
            get {
                return ResourceManager.GetString("EmpechementDate", resourceCulture);
            }
        }
        
        public static string EmpechementLabel {
            get {
                return ResourceManager.GetString("EmpechementLabel", resourceCulture);
            }
        }
        
        public static string Empechements {
            get {
                return ResourceManager.GetString("Empechements", resourceCulture);
            }
        }
        
        public static string EmpechementVerif {
            get {
                return ResourceManager.GetString("EmpechementVerif", resourceCulture);
            }
        }
        
        public static string EmplModifiedMustReload {
            get {
                return ResourceManager.GetString("EmplModifiedMustReload", resourceCulture);
            }
        }
        
        public static string Emploi {
            get {
                return ResourceManager.GetString("Emploi", resourceCulture);
            }
        }
        
        public static string Employe {
            get {
                return ResourceManager.GetString("Employe", resourceCulture);
            }
        }
        
        public static string EmployeEtRsg {
            get {
                return ResourceManager.GetString("EmployeEtRsg", resourceCulture);
            }
        }
        
        public static string EmployeEtUtilisateur {
            get {
                return ResourceManager.GetString("EmployeEtUtilisateur", resourceCulture);
            }
        }
        
        public static string Employes {
            get {
                return ResourceManager.GetString("Employes", resourceCulture);
            }
        }
        
        public static string EnAttente {
            get {
                return ResourceManager.GetString("EnAttente", resourceCulture);
            }
        }
        
        public static string EnCours {
            get {
                return ResourceManager.GetString("EnCours", resourceCulture);
            }
        }
        
        public static string EnCoursDemandes {
            get {
                return ResourceManager.GetString("EnCoursDemandes", resourceCulture);
            }
        }
        
        public static string EnDernierRecours {
            get {
                return ResourceManager.GetString("EnDernierRecours", resourceCulture);
            }
        }
        
        public static string EndLabel {
            get {
                return ResourceManager.GetString("EndLabel", resourceCulture);
            }
        }
        
        public static string Enfant {
            get {
                return ResourceManager.GetString("Enfant", resourceCulture);
            }
        }
        
        public static string EnfantDeMoinsDe {
            get {
                return ResourceManager.GetString("EnfantDeMoinsDe", resourceCulture);
            }
        }
        
        public static string EnfantHandicape {
            get {
                return ResourceManager.GetString("EnfantHandicape", resourceCulture);
            }
        }
        
        public static string Enfants {
            get {
                return ResourceManager.GetString("Enfants", resourceCulture);
            }
        }
        
        public static string EnPersonne {
            get {
                return ResourceManager.GetString("EnPersonne", resourceCulture);
            }
        }
        
        public static string EnPersonneBureau {
            get {
                return ResourceManager.GetString("EnPersonneBureau", resourceCulture);
            }
        }
        
        public static string EnPersonneRSG {
            get {
                return ResourceManager.GetString("EnPersonneRSG", resourceCulture);
            }
        }
        
        public static string EnProcessus {
            get {
                return ResourceManager.GetString("EnProcessus", resourceCulture);
            }
        }
        
        public static string EnsembleHint1 {
            get {
                return ResourceManager.GetString("EnsembleHint1", resourceCulture);
            }
        }
        
        public static string EnsembleHint2 {
            get {
                return ResourceManager.GetString("EnsembleHint2", resourceCulture);
            }
        }
        
        public static string EnsembleReportTitle {
            get {
                return ResourceManager.GetString("EnsembleReportTitle", resourceCulture);
            }
        }
        
        public static string EnsembleTitle {
            get {
                return ResourceManager.GetString("EnsembleTitle", resourceCulture);
            }
        }
        
        public static string EntenteService {
            get {
                return ResourceManager.GetString("EntenteService", resourceCulture);
            }
        }
        
        public static string EnterDate {
            get {
                return ResourceManager.GetString("EnterDate", resourceCulture);
            }
        }
        
        public static string EnterTime {
            get {
                return ResourceManager.GetString("EnterTime", resourceCulture);
            }
        }
        
        public static string Entite {
            get {
                return ResourceManager.GetString("Entite", resourceCulture);
            }
        }
        
        public static string EnTraitement {
            get {
                return ResourceManager.GetString("EnTraitement", resourceCulture);
            }
        }
        
        public static string EnvoiCourriel {
            get {
                return ResourceManager.GetString("EnvoiCourriel", resourceCulture);
            }
        }
        
        public static string Envoye {
            get {
                return ResourceManager.GetString("Envoye", resourceCulture);
            }
        }
        
        public static string EnvoyeLe {
            get {
                return ResourceManager.GetString("EnvoyeLe", resourceCulture);
            }
        }
        
        public static string Envoyer {
            get {
                return ResourceManager.GetString("Envoyer", resourceCulture);
            }
        }
        
        public static string ErreurChargementImage {
            get {
                return ResourceManager.GetString("ErreurChargementImage", resourceCulture);
            }
        }
        
        public static string ErreurHoraireExist {
            get {
                return ResourceManager.GetString("ErreurHoraireExist", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorAbonnement {
            get {
                return ResourceManager.GetString("ErrorAbonnement", resourceCulture);
            }
        }
        
        public static string ErrorAffectationNotEntered {
            get {
                return ResourceManager.GetString("ErrorAffectationNotEntered", resourceCulture);
            }
        }
        
        public static string ErrorBoardIP {
            get {
                return ResourceManager.GetString("ErrorBoardIP", resourceCulture);
            }
        }
        
        public static string ErrorChevauchementReg {
            get {
                return ResourceManager.GetString("ErrorChevauchementReg", resourceCulture);
            }
        }
        
        public static string ErrorChevauchementRempl {
            get {
                return ResourceManager.GetString("ErrorChevauchementRempl", resourceCulture);
            }
        }
        
        public static string ErrorChipsTitle {
            get {
                return ResourceManager.GetString("ErrorChipsTitle", resourceCulture);
            }
        }
        
        public static string ErrorChoisirCode {
            get {
                return ResourceManager.GetString("ErrorChoisirCode", resourceCulture);
            }
        }
        
        public static string ErrorDateDebut {
            get {
                return ResourceManager.GetString("ErrorDateDebut", resourceCulture);
            }
        }
        
        public static string ErrorDateDebutPasInclus {
            get {
                return ResourceManager.GetString("ErrorDateDebutPasInclus", resourceCulture);
            }
        }
        
        public static string ErrorDateDebutPlusGrandFin {
            get {
                return ResourceManager.GetString("ErrorDateDebutPlusGrandFin", resourceCulture);
            }
        }
        
        public static string ErrorDateDebutPlusPetitePeriode {
            get {
                return ResourceManager.GetString("ErrorDateDebutPlusPetitePeriode", resourceCulture);
            }
        }
        
        public static string ErrorDateDebutPlusPetitePeriodeAbs {
            get {
                return ResourceManager.GetString("ErrorDateDebutPlusPetitePeriodeAbs", resourceCulture);
            }
        }
        
        public static string ErrorDateFin {
            get {
                return ResourceManager.GetString("ErrorDateFin", resourceCulture);
            }
        }
        
        public static string ErrorDateFinPlusGrandePeriodeAbs {
            get {
                return ResourceManager.GetString("ErrorDateFinPlusGrandePeriodeAbs", resourceCulture);
            }
        }
        
        public static string ErrorDebutFin {
            get {
                return ResourceManager.GetString("ErrorDebutFin", resourceCulture);
            }
        }
        
        public static string ErrorDebutPauseDebut {
            get {
                return ResourceManager.GetString("ErrorDebutPauseDebut", resourceCulture);
            }
        }
        
        public static string ErrorDebutPauseFin {
            get {
                return ResourceManager.GetString("ErrorDebutPauseFin", resourceCulture);
            }
        }
        
        public static string ErrorDebutPauseFinPause {
            get {
                return ResourceManager.GetString("ErrorDebutPauseFinPause", resourceCulture);
            }
        }
        
        public static string ErrorDeleteLastPeriode {
            get {
                return ResourceManager.GetString("ErrorDeleteLastPeriode", resourceCulture);
            }
        }
        
        public static string ErrorDeleteTransactionExporte {
            get {
                return ResourceManager.GetString("ErrorDeleteTransactionExporte", resourceCulture);
            }
        }
        
        public static string ErrorDernierRecoursCPE {
            get {
                return ResourceManager.GetString("ErrorDernierRecoursCPE", resourceCulture);
            }
        }
        
        public static string ErrorDoublonEduc {
            get {
                return ResourceManager.GetString("ErrorDoublonEduc", resourceCulture);
            }
        }
        
        public static string ErrorDoublonEducAbs {
            get {
                return ResourceManager.GetString("ErrorDoublonEducAbs", resourceCulture);
            }
        }
        
        public static string ErrorEducatriceNotEntered {
            get {
                return ResourceManager.GetString("ErrorEducatriceNotEntered", resourceCulture);
            }
        }
        
        public static string ErrorEmployeeReplaceHerself {
            get {
                return ResourceManager.GetString("ErrorEmployeeReplaceHerself", resourceCulture);
            }
        }
        
        public static string ErrorEmployeRequired {
            get {
                return ResourceManager.GetString("ErrorEmployeRequired", resourceCulture);
            }
        }
        
        public static string ErrorFinDebut {
            get {
                return ResourceManager.GetString("ErrorFinDebut", resourceCulture);
            }
        }
        
        public static string ErrorFinPauseDebut {
            get {
                return ResourceManager.GetString("ErrorFinPauseDebut", resourceCulture);
            }
        }
        
        public static string ErrorFinPauseFin {
            get {
                return ResourceManager.GetString("ErrorFinPauseFin", resourceCulture);
            }
        }
        
        public static string ErrorHoraireNotEntered {
            get {
                return ResourceManager.GetString("ErrorHoraireNotEntered", resourceCulture);
            }
        }
        
        public static string ErrorJourneeARemplacer {
            get {
                return ResourceManager.GetString("ErrorJourneeARemplacer", resourceCulture);
            }
        }
        
        public static string ErrorMarginPresence {
            get {
                return ResourceManager.GetString("ErrorMarginPresence", resourceCulture);
            }
        }
        
        public static string ErrorMessage {
            get {
                return ResourceManager.GetString("ErrorMessage", resourceCulture);
            }
        }
        
        public static string ErrorMfRequired {
            get {
                return ResourceManager.GetString("ErrorMfRequired", resourceCulture);
            }
        }
        
        public static string ErrorNoCandidate {
            get {
                return ResourceManager.GetString("ErrorNoCandidate", resourceCulture);
            }
        }
        
        public static string ErrorNotAvailable {
            get {
                return ResourceManager.GetString("ErrorNotAvailable", resourceCulture);
            }
        }
        
        public static string ErrorNotFonction {
            get {
                return ResourceManager.GetString("ErrorNotFonction", resourceCulture);
            }
        }
        
        public static string ErrorNotGroupeAge {
            get {
                return ResourceManager.GetString("ErrorNotGroupeAge", resourceCulture);
            }
        }
        
        public static string ErrorNotQualified {
            get {
                return ResourceManager.GetString("ErrorNotQualified", resourceCulture);
            }
        }
        
        public static string ErrorNotTache {
            get {
                return ResourceManager.GetString("ErrorNotTache", resourceCulture);
            }
        }
        
        public static string ErrorNoUserAvailable {
            get {
                return ResourceManager.GetString("ErrorNoUserAvailable", resourceCulture);
            }
        }
        
        public static string ErrorPuceChiffre {
            get {
                return ResourceManager.GetString("ErrorPuceChiffre", resourceCulture);
            }
        }
        
        public static string ErrorPuceExists {
            get {
                return ResourceManager.GetString("ErrorPuceExists", resourceCulture);
            }
        }
        
        public static string ErrorServerId {
            get {
                return ResourceManager.GetString("ErrorServerId", resourceCulture);
            }
        }
        
        public static string ErrorSuiviRequired {
            get {
                return ResourceManager.GetString("ErrorSuiviRequired", resourceCulture);
            }
        }
        
        public static string ErrorSynchroAcces {
            get {
                return ResourceManager.GetString("ErrorSynchroAcces", resourceCulture);
            }
        }
        
        public static string ErrorUrgence {
            get {
                return ResourceManager.GetString("ErrorUrgence", resourceCulture);
            }
        }
        
        public static string ErrorUrgenceOnly {
            get {
                return ResourceManager.GetString("ErrorUrgenceOnly", resourceCulture);
            }
        }
        
        public static string ErrorVersion {
            get {
                return ResourceManager.GetString("ErrorVersion", resourceCulture);
            }
        }
        
        public static string ErrorVoiture {
            get {
                return ResourceManager.GetString("ErrorVoiture", resourceCulture);
            }
        }
        
        public static string Evacuation {
            get {
                return ResourceManager.GetString("Evacuation", resourceCulture);
            }
        }
        
        public static string EvalMilieuPhys {
            get {
                return ResourceManager.GetString("EvalMilieuPhys", resourceCulture);
            }
        }
        
        public static string Evenement {
            get {
                return ResourceManager.GetString("Evenement", resourceCulture);
            }
        }
        
        public static string ExceptionAffectationError {
            get {
                return ResourceManager.GetString("ExceptionAffectationError", resourceCulture);
            }
        }
        
        public static string ExceptionAffectationRemplError {
            get {
                return ResourceManager.GetString("ExceptionAffectationRemplError", resourceCulture);
            }
        }
        
        public static string ExcludeRsgDiplome {
            get {
                return ResourceManager.GetString("ExcludeRsgDiplome", resourceCulture);
            }
        }
        
        public static string ExclureFraisFixe {
            get {
                return ResourceManager.GetString("ExclureFraisFixe", resourceCulture);
            }
        }
        
        public static string ExempteAEC {
            get {
                return ResourceManager.GetString("ExempteAEC", resourceCulture);
            }
        }
        
        public static string ExempteBAC {
            get {
                return ResourceManager.GetString("ExempteBAC", resourceCulture);
            }
        }
        
        public static string ExempteCER {
            get {
                return ResourceManager.GetString("ExempteCER", resourceCulture);
            }
        }
        
        public static string ExempteDEC {
            get {
                return ResourceManager.GetString("ExempteDEC", resourceCulture);
            }
        }
        
        public static string ExerciceFeu {
            get {
                return ResourceManager.GetString("ExerciceFeu", resourceCulture);
            }
        }
        
        public static string ExpirationLabel {
            get {
                return ResourceManager.GetString("ExpirationLabel", resourceCulture);
            }
        }
        
        public static string ExpLabel {
            get {
                return ResourceManager.GetString("ExpLabel", resourceCulture);
            }
        }
        
        public static string Exportation {
            get {
                return ResourceManager.GetString("Exportation", resourceCulture);
            }
        }
    }
}
