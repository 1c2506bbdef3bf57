using System.CodeDom.Compiler;
using System.Diagnostics;

[DebuggerNonUserCode()]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal class CommandBarStrings {

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal CommandBarStrings() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PInvokeDotNetAddIn.CommandBar", typeof(CommandBarStrings).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }

    internal static string deAction {
        get {
            return ResourceManager.GetString("deAction", resourceCulture);
        }
    }

    internal static string deAddins {
        get {
            return ResourceManager.GetString("deAddins", resourceCulture);
        }
    }

    internal static string deBuild {
        get {
            return ResourceManager.GetString("deBuild", resourceCulture);
        }
    }

    internal static string deClass_Diagram {
        get {
            return ResourceManager.GetString("deClass Diagram", resourceCulture);
        }
    }

    internal static string deCommunity {
        get {
            return ResourceManager.GetString("deCommunity", resourceCulture);
        }
    }

    internal static string deData {
        get {
            return ResourceManager.GetString("deData", resourceCulture);
        }
    }

    internal static string deDatabase {
        get {
            return ResourceManager.GetString("deDatabase", resourceCulture);
        }
    }

    internal static string deDatabase_Diagram {
        get {
            return ResourceManager.GetString("deDatabase Diagram", resourceCulture);
        }
    }

    internal static string deDebug {
        get {
            return ResourceManager.GetString("deDebug", resourceCulture);
        }
    }

    internal static string deDiagram {
        get {
            return ResourceManager.GetString("deDiagram", resourceCulture);
        }
    }

    internal static string deEdit {
        get {
            return ResourceManager.GetString("deEdit", resourceCulture);
        }
    }

    internal static string deFile {
        get {
            return ResourceManager.GetString("deFile", resourceCulture);
        }
    }

    internal static string deFormat {
        get {
            return ResourceManager.GetString("deFormat", resourceCulture);
        }
    }

    internal static string deFrames {
        get {
            return ResourceManager.GetString("deFrames", resourceCulture);
        }
    }

    internal static string deHelp {
        get {
            return ResourceManager.GetString("deHelp", resourceCulture);
        }
    }

    internal static string deImage {
        get {
            return ResourceManager.GetString("deImage", resourceCulture);
        }
    }

    internal static string deLayout {
        get {
            return ResourceManager.GetString("deLayout", resourceCulture);
        }
    }

    internal static string deMacros {
        get {
            return ResourceManager.GetString("deMacros", resourceCulture);
        }
    }

    internal static string deProject {
        get {
            return ResourceManager.GetString("deProject", resourceCulture);
        }
    }

    internal static string deQuery {
        get {
            return ResourceManager.GetString("deQuery", resourceCulture);
        }
    }

    internal static string deQuery_Designer {
        get {
            return ResourceManager.GetString("deQuery Designer", resourceCulture);
        }
    }

    internal static string deRefactor {
        get {
            return ResourceManager.GetString("deRefactor", resourceCulture);
        }
    }

    internal static string deResources {
        get {
            return ResourceManager.GetString("deResources", resourceCulture);
        }
    }

    internal static string deSchema {
        get {
            return ResourceManager.GetString("deSchema", resourceCulture);
        }
    }

    internal static string deStyles {
        get {
            return ResourceManager.GetString("deStyles", resourceCulture);
        }
    }

    internal static string deTable {
        get {
            return ResourceManager.GetString("deTable", resourceCulture);
        }
    }

    internal static string deTable_Designer {
        get {
            return ResourceManager.GetString("deTable Designer", resourceCulture);
        }
    }

    internal static string deTeam {
        get {
            return ResourceManager.GetString("deTeam", resourceCulture);
        }
    }

    internal static string deTest {
        get {
            return ResourceManager.GetString("deTest", resourceCulture);
        }
    }

    internal static string deTools {
        get {
            return ResourceManager.GetString("deTools", resourceCulture);
        }
    }

    internal static string deView {
        get {
            return ResourceManager.GetString("deView", resourceCulture);
        }
    }

    internal static string deWindow {
        get {
            return ResourceManager.GetString("deWindow", resourceCulture);
        }
    }

    internal static string deXML {
        get {
            return ResourceManager.GetString("deXML", resourceCulture);
        }
    }

    internal static string enAction {
        get {
            return ResourceManager.GetString("enAction", resourceCulture);
        }
    }

    internal static string enAddins {
        get {
            return ResourceManager.GetString("enAddins", resourceCulture);
        }
    }

    internal static string enBuild {
        get {
            return ResourceManager.GetString("enBuild", resourceCulture);
        }
    }

    internal static string enClass_Diagram {
        get {
            return ResourceManager.GetString("enClass Diagram", resourceCulture);
        }
    }

    internal static string enCommunity {
        get {
            return ResourceManager.GetString("enCommunity", resourceCulture);
        }
    }

    internal static string enData {
        get {
            return ResourceManager.GetString("enData", resourceCulture);
        }
    }

    internal static string enDatabase {
        get {
            return ResourceManager.GetString("enDatabase", resourceCulture);
        }
    }

    internal static string enDatabase_Diagram {
        get {
            return ResourceManager.GetString("enDatabase Diagram", resourceCulture);
        }
    }

    internal static string enDebug {
        get {
            return ResourceManager.GetString("enDebug", resourceCulture);
        }
    }

    internal static string enDiagram {
        get {
            return ResourceManager.GetString("enDiagram", resourceCulture);
        }
    }

    internal static string enEdit {
        get {
            return ResourceManager.GetString("enEdit", resourceCulture);
        }
    }

    internal static string enFile {
        get {
            return ResourceManager.GetString("enFile", resourceCulture);
        }
    }

    internal static string enFormat {
        get {
            return ResourceManager.GetString("enFormat", resourceCulture);
        }
    }

    internal static string enFrames {
        get {
            return ResourceManager.GetString("enFrames", resourceCulture);
        }
    }

    internal static string enHelp {
        get {
            return ResourceManager.GetString("enHelp", resourceCulture);
        }
    }

    internal static string enImage {
        get {
            return ResourceManager.GetString("enImage", resourceCulture);
        }
    }

    internal static string enLayout {
        get {
            return ResourceManager.GetString("enLayout", resourceCulture);
        }
    }

    internal static string enMacros {
        get {
            return ResourceManager.GetString("enMacros", resourceCulture);
        }
    }

    internal static string enProject {
        get {
            return ResourceManager.GetString("enProject", resourceCulture);
        }
    }

    internal static string enQuery {
        get {
            return ResourceManager.GetString("enQuery", resourceCulture);
        }
    }

    internal static string enQuery_Designer {
        get {
            return ResourceManager.GetString("enQuery Designer", resourceCulture);
        }
    }

    internal static string enRefactor {
        get {
            return ResourceManager.GetString("enRefactor", resourceCulture);
        }
    }

    internal static string enResources {
        get {
            return ResourceManager.GetString("enResources", resourceCulture);
        }
    }

    internal static string enSchema {
        get {
            return ResourceManager.GetString("enSchema", resourceCulture);
        }
    }

    internal static string enStyles {
        get {
            return ResourceManager.GetString("enStyles", resourceCulture);
        }
    }

    internal static string enTable {
        get {
            return ResourceManager.GetString("enTable", resourceCulture);
        }
    }

    internal static string enTable_Designer {
        get {
            return ResourceManager.GetString("enTable Designer", resourceCulture);
        }
    }

    internal static string enTeam {
        get {
            return ResourceManager.GetString("enTeam", resourceCulture);
        }
    }

    internal static string enTest {
        get {
            return ResourceManager.GetString("enTest", resourceCulture);
        }
    }

    internal static string enTools {
        get {
            return ResourceManager.GetString("enTools", resourceCulture);
        }
    }

    internal static string enView {
        get {
            return ResourceManager.GetString("enView", resourceCulture);
        }
    }

    internal static string enWindow {
        get {
            return ResourceManager.GetString("enWindow", resourceCulture);
        }
    }

    internal static string enXML {
        get {
            return ResourceManager.GetString("enXML", resourceCulture);
        }
    }

    internal static string esAction {
        get {
            return ResourceManager.GetString("esAction", resourceCulture);
        }
    }

    internal static string esAddins {
        get {
            return ResourceManager.GetString("esAddins", resourceCulture);
        }
    }

    internal static string esBuild {
        get {
            return ResourceManager.GetString("esBuild", resourceCulture);
        }
    }

    internal static string esClass_Diagram {
        get {
            return ResourceManager.GetString("esClass Diagram", resourceCulture);
        }
    }

    internal static string esCommunity {
        get {
            return ResourceManager.GetString("esCommunity", resourceCulture);
        }
    }

    internal static string esData {
        get {
            return ResourceManager.GetString("esData", resourceCulture);
        }
    }

    internal static string esDatabase {
        get {
            return ResourceManager.GetString("esDatabase", resourceCulture);
        }
    }

    internal static string esDatabase_Diagram {
        get {
            return ResourceManager.GetString("esDatabase Diagram", resourceCulture);
        }
    }

    internal static string esDebug {
        get {
            return ResourceManager.GetString("esDebug", resourceCulture);
        }
    }

    internal static string esDiagram {
        get {
            return ResourceManager.GetString("esDiagram", resourceCulture);
        }
    }

    internal static string esEdit {
        get {
            return ResourceManager.GetString("esEdit", resourceCulture);
        }
    }

    internal static string esFile {
        get {
            return ResourceManager.GetString("esFile", resourceCulture);
        }
    }

    internal static string esFormat {
        get {
            return ResourceManager.GetString("esFormat", resourceCulture);
        }
    }

    internal static string esFrames {
        get {
            return ResourceManager.GetString("esFrames", resourceCulture);
        }
    }

    internal static string esHelp {
        get {
            return ResourceManager.GetString("esHelp", resourceCulture);
        }
    }

    internal static string esImage {
        get {
            return ResourceManager.GetString("esImage", resourceCulture);
        }
    }

    internal static string esLayout {
        get {
            return ResourceManager.GetString("esLayout", resourceCulture);
        }
    }

    internal static string esMacros {
        get {
            return ResourceManager.GetString("esMacros", resourceCulture);
        }
    }

    internal static string esProject {
        get {
            return ResourceManager.GetString("esProject", resourceCulture);
        }
    }

    internal static string esQuery {
        get {
            return ResourceManager.GetString("esQuery", resourceCulture);
        }
    }

    internal static string esQuery_Designer {
        get {
            return ResourceManager.GetString("esQuery Designer", resourceCulture);
        }
    }

    internal static string esRefactor {
        get {
            return ResourceManager.GetString("esRefactor", resourceCulture);
        }
    }

    internal static string esResources {
        get {
            return ResourceManager.GetString("esResources", resourceCulture);
        }
    }

    internal static string esSchema {
        get {
            return ResourceManager.GetString("esSchema", resourceCulture);
        }
    }

    internal static string esStyles {
        get {
            return ResourceManager.GetString("esStyles", resourceCulture);
        }
    }

    internal static string esTable {
        get {
            return ResourceManager.GetString("esTable", resourceCulture);
        }
    }

    internal static string esTable_Designer {
        get {
            return ResourceManager.GetString("esTable Designer", resourceCulture);
        }
    }

    internal static string esTeam {
        get {
            return ResourceManager.GetString("esTeam", resourceCulture);
        }
    }

    internal static string esTest {
        get {
            return ResourceManager.GetString("esTest", resourceCulture);
        }
    }

    internal static string esTools {
        get {
            return ResourceManager.GetString("esTools", resourceCulture);
        }
    }

    internal static string esView {
        get {
            return ResourceManager.GetString("esView", resourceCulture);
        }
    }

    internal static string esWindow {
        get {
            return ResourceManager.GetString("esWindow", resourceCulture);
        }
    }

    internal static string esXML {
        get {
            return ResourceManager.GetString("esXML", resourceCulture);
        }
    }

    internal static string frAction {
        get {
            return ResourceManager.GetString("frAction", resourceCulture);
        }
    }

    internal static string frAddins {
        get {
            return ResourceManager.GetString("frAddins", resourceCulture);
        }
    }

    internal static string frBuild {
        get {
            return ResourceManager.GetString("frBuild", resourceCulture);
        }
    }

    internal static string frClass_Diagram {
        get {
            return ResourceManager.GetString("frClass Diagram", resourceCulture);
        }
    }

    internal static string frCommunity {
        get {
            return ResourceManager.GetString("frCommunity", resourceCulture);
        }
    }

    internal static string frData {
        get {
            return ResourceManager.GetString("frData", resourceCulture);
        }
    }

    internal static string frDatabase {
        get {
            return ResourceManager.GetString("frDatabase", resourceCulture);
        }
    }

    internal static string frDatabase_Diagram {
        get {
            return ResourceManager.GetString("frDatabase Diagram", resourceCulture);
        }
    }

    internal static string frDebug {
        get {
            return ResourceManager.GetString("frDebug", resourceCulture);
        }
    }

    internal static string frDiagram {
        get {
            return ResourceManager.GetString("frDiagram", resourceCulture);
        }
    }

    internal static string frEdit {
        get {
            return ResourceManager.GetString("frEdit", resourceCulture);
        }
    }

    internal static string frFile {
        get {
            return ResourceManager.GetString("frFile", resourceCulture);
        }
    }

    internal static string frFormat {
        get {
            return ResourceManager.GetString("frFormat", resourceCulture);
        }
    }

    internal static string frFrames {
        get {
            return ResourceManager.GetString("frFrames", resourceCulture);
        }
    }

    internal static string frHelp {
        get {
            return ResourceManager.GetString("frHelp", resourceCulture);
        }
    }

    internal static string frImage {
        get {
            return ResourceManager.GetString("frImage", resourceCulture);
        }
    }

    internal static string frLayout {
        get {
            return ResourceManager.GetString("frLayout", resourceCulture);
        }
    }

    internal static string frMacros {
        get {
            return ResourceManager.GetString("frMacros", resourceCulture);
        }
    }

    internal static string frProject {
        get {
            return ResourceManager.GetString("frProject", resourceCulture);
        }
    }

    internal static string frQuery {
        get {
            return ResourceManager.GetString("frQuery", resourceCulture);
        }
    }

    internal static string frQuery_Designer {
        get {
            return ResourceManager.GetString("frQuery Designer", resourceCulture);
        }
    }

    internal static string frRefactor {
        get {
            return ResourceManager.GetString("frRefactor", resourceCulture);
        }
    }

    internal static string frResources {
        get {
            return ResourceManager.GetString("frResources", resourceCulture);
        }
    }

    internal static string frSchema {
        get {
            return ResourceManager.GetString("frSchema", resourceCulture);
        }
    }

    internal static string frStyles {
        get {
            return ResourceManager.GetString("frStyles", resourceCulture);
        }
    }

    internal static string frTable {
        get {
            return ResourceManager.GetString("frTable", resourceCulture);
        }
    }

    internal static string frTable_Designer {
        get {
            return ResourceManager.GetString("frTable Designer", resourceCulture);
        }
    }

    internal static string frTeam {
        get {
            return ResourceManager.GetString("frTeam", resourceCulture);
        }
    }

    internal static string frTest {
        get {
            return ResourceManager.GetString("frTest", resourceCulture);
        }
    }

    internal static string frTools {
        get {
            return ResourceManager.GetString("frTools", resourceCulture);
        }
    }

    internal static string frView {
        get {
            return ResourceManager.GetString("frView", resourceCulture);
        }
    }

    internal static string frWindow {
        get {
            return ResourceManager.GetString("frWindow", resourceCulture);
        }
    }

    internal static string frXML {
        get {
            return ResourceManager.GetString("frXML", resourceCulture);
        }
    }

    internal static string itAction {
        get {
            return ResourceManager.GetString("itAction", resourceCulture);
        }
    }

    internal static string itAddins {
        get {
            return ResourceManager.GetString("itAddins", resourceCulture);
        }
    }

    internal static string itBuild {
        get {
            return ResourceManager.GetString("itBuild", resourceCulture);
        }
    }

    internal static string itClass_Diagram {
        get {
            return ResourceManager.GetString("itClass Diagram", resourceCulture);
        }
    }

    internal static string itCommunity {
        get {
            return ResourceManager.GetString("itCommunity", resourceCulture);
        }
    }

    internal static string itData {
        get {
            return ResourceManager.GetString("itData", resourceCulture);
        }
    }

    internal static string itDatabase {
        get {
            return ResourceManager.GetString("itDatabase", resourceCulture);
        }
    }

    internal static string itDatabase_Diagram {
        get {
            return ResourceManager.GetString("itDatabase Diagram", resourceCulture);
        }
    }

    internal static string itDebug {
        get {
            return ResourceManager.GetString("itDebug", resourceCulture);
        }
    }

    internal static string itDiagram {
        get {
            return ResourceManager.GetString("itDiagram", resourceCulture);
        }
    }

    internal static string itEdit {
        get {
            return ResourceManager.GetString("itEdit", resourceCulture);
        }
    }

    internal static string itFile {
        get {
            return ResourceManager.GetString("itFile", resourceCulture);
        }
    }

    internal static string itFormat {
        get {
            return ResourceManager.GetString("itFormat", resourceCulture);
        }
    }

    internal static string itFrames {
        get {
            return ResourceManager.GetString("itFrames", resourceCulture);
        }
    }

    internal static string itHelp {
        get {
            return ResourceManager.GetString("itHelp", resourceCulture);
        }
    }

    internal static string itImage {
        get {
            return ResourceManager.GetString("itImage", resourceCulture);
        }
    }

    internal static string itLayout {
        get {
            return ResourceManager.GetString("itLayout", resourceCulture);
        }
    }

    internal static string itMacros {
        get {
            return ResourceManager.GetString("itMacros", resourceCulture);
        }
    }

    internal static string itProject {
        get {
            return ResourceManager.GetString("itProject", resourceCulture);
        }
    }

    internal static string itQuery {
        get {
            return ResourceManager.GetString("itQuery", resourceCulture);
        }
    }

    internal static string itQuery_Designer {
        get {
            return ResourceManager.GetString("itQuery Designer", resourceCulture);
        }
    }

    internal static string itRefactor {
        get {
            return ResourceManager.GetString("itRefactor", resourceCulture);
        }
    }

    internal static string itResources {
        get {
            return ResourceManager.GetString("itResources", resourceCulture);
        }
    }

    internal static string itSchema {
        get {
            return ResourceManager.GetString("itSchema", resourceCulture);
        }
    }

    internal static string itStyles {
        get {
            return ResourceManager.GetString("itStyles", resourceCulture);
        }
    }

    internal static string itTable {
        get {
            return ResourceManager.GetString("itTable", resourceCulture);
        }
    }

    internal static string itTable_Designer {
        get {
            return ResourceManager.GetString("itTable Designer", resourceCulture);
        }
    }

    internal static string itTeam {
        get {
            return ResourceManager.GetString("itTeam", resourceCulture);
        }
    }

    internal static string itTest {
        get {
            return ResourceManager.GetString("itTest", resourceCulture);
        }
    }

    internal static string itTools {
        get {
            return ResourceManager.GetString("itTools", resourceCulture);
        }
    }

    internal static string itView {
        get {
            return ResourceManager.GetString("itView", resourceCulture);
        }
    }

    internal static string itWindow {
        get {
            return ResourceManager.GetString("itWindow", resourceCulture);
        }
    }

    internal static string itXML {
        get {
            return ResourceManager.GetString("itXML", resourceCulture);
        }
    }

    internal static string jaAction {
        get {
            return ResourceManager.GetString("jaAction", resourceCulture);
        }
    }

    internal static string jaAddins {
        get {
            return ResourceManager.GetString("jaAddins", resourceCulture);
        }
    }

    internal static string jaBuild {
        get {
            return ResourceManager.GetString("jaBuild", resourceCulture);
        }
    }

    internal static string jaClass_Diagram {
        get {
            return ResourceManager.GetString("jaClass Diagram", resourceCulture);
        }
    }

    internal static string jaCommunity {
        get {
            return ResourceManager.GetString("jaCommunity", resourceCulture);
        }
    }

    internal static string jaData {
        get {
            return ResourceManager.GetString("jaData", resourceCulture);
        }
    }

    internal static string jaDatabase {
        get {
            return ResourceManager.GetString("jaDatabase", resourceCulture);
        }
    }

    internal static string jaDatabase_Diagram {
        get {
            return ResourceManager.GetString("jaDatabase Diagram", resourceCulture);
        }
    }

    internal static string jaDebug {
        get {
            return ResourceManager.GetString("jaDebug", resourceCulture);
        }
    }

    internal static string jaDiagram {
        get {
            return ResourceManager.GetString("jaDiagram", resourceCulture);
        }
    }

    internal static string jaEdit {
        get {
            return ResourceManager.GetString("jaEdit", resourceCulture);
        }
    }

    internal static string jaFile {
        get {
            return ResourceManager.GetString("jaFile", resourceCulture);
        }
    }

    internal static string jaFormat {
        get {
            return ResourceManager.GetString("jaFormat", resourceCulture);
        }
    }

    internal static string jaFrames {
        get {
            return ResourceManager.GetString("jaFrames", resourceCulture);
        }
    }

    internal static string jaHelp {
        get {
            return ResourceManager.GetString("jaHelp", resourceCulture);
        }
    }

    internal static string jaImage {
        get {
            return ResourceManager.GetString("jaImage", resourceCulture);
        }
    }

    internal static string jaLayout {
        get {
            return ResourceManager.GetString("jaLayout", resourceCulture);
        }
    }

    internal static string jaMacros {
        get {
            return ResourceManager.GetString("jaMacros", resourceCulture);
        }
    }

    internal static string jaProject {
        get {
            return ResourceManager.GetString("jaProject", resourceCulture);
        }
    }

    internal static string jaQuery {
        get {
            return ResourceManager.GetString("jaQuery", resourceCulture);
        }
    }

    internal static string jaQuery_Designer {
        get {
            return ResourceManager.GetString("jaQuery Designer", resourceCulture);
        }
    }

    internal static string jaRefactor {
        get {
            return ResourceManager.GetString("jaRefactor", resourceCulture);
        }
    }

    internal static string jaResources {
        get {
            return ResourceManager.GetString("jaResources", resourceCulture);
        }
    }

    internal static string jaSchema {
        get {
            return ResourceManager.GetString("jaSchema", resourceCulture);
        }
    }

    internal static string jaStyles {
        get {
            return ResourceManager.GetString("jaStyles", resourceCulture);
        }
    }

    internal static string jaTable {
        get {
            return ResourceManager.GetString("jaTable", resourceCulture);
        }
    }

    internal static string jaTable_Designer {
        get {
            return ResourceManager.GetString("jaTable Designer", resourceCulture);
        }
    }

    internal static string jaTeam {
        get {
            return ResourceManager.GetString("jaTeam", resourceCulture);
        }
    }

    internal static string jaTest {
        get {
            return ResourceManager.GetString("jaTest", resourceCulture);
        }
    }

    internal static string jaTools {
        get {
            return ResourceManager.GetString("jaTools", resourceCulture);
        }
    }

    internal static string jaView {
        get {
            return ResourceManager.GetString("jaView", resourceCulture);
        }
    }

    internal static string jaWindow {
        get {
            return ResourceManager.GetString("jaWindow", resourceCulture);
        }
    }

    internal static string jaXML {
        get {
            return ResourceManager.GetString("jaXML", resourceCulture);
        }
    }

    internal static string koAction {
        get {
            return ResourceManager.GetString("koAction", resourceCulture);
        }
    }

    internal static string koAddins {
        get {
            return ResourceManager.GetString("koAddins", resourceCulture);
        }
    }

    internal static string koBuild {
        get {
            return ResourceManager.GetString("koBuild", resourceCulture);
        }
    }

    internal static string koClass_Diagram {
        get {
            return ResourceManager.GetString("koClass Diagram", resourceCulture);
        }
    }

    internal static string koCommunity {
        get {
            return ResourceManager.GetString("koCommunity", resourceCulture);
        }
    }

    internal static string koData {
        get {
            return ResourceManager.GetString("koData", resourceCulture);
        }
    }

    internal static string koDatabase {
        get {
            return ResourceManager.GetString("koDatabase", resourceCulture);
        }
    }

    internal static string koDatabase_Diagram {
        get {
            return ResourceManager.GetString("koDatabase Diagram", resourceCulture);
        }
    }

    internal static string koDebug {
        get {
            return ResourceManager.GetString("koDebug", resourceCulture);
        }
    }

    internal static string koDiagram {
        get {
            return ResourceManager.GetString("koDiagram", resourceCulture);
        }
    }

    internal static string koEdit {
        get {
            return ResourceManager.GetString("koEdit", resourceCulture);
        }
    }

    internal static string koFile {
        get {
            return ResourceManager.GetString("koFile", resourceCulture);
        }
    }

    internal static string koFormat {
        get {
            return ResourceManager.GetString("koFormat", resourceCulture);
        }
    }

    internal static string koFrames {
        get {
            return ResourceManager.GetString("koFrames", resourceCulture);
        }
    }

    internal static string koHelp {
        get {
            return ResourceManager.GetString("koHelp", resourceCulture);
        }
    }

    internal static string koImage {
        get {
            return ResourceManager.GetString("koImage", resourceCulture);
        }
    }

    internal static string koLayout {
        get {
            return ResourceManager.GetString("koLayout", resourceCulture);
        }
    }

    internal static string koMacros {
        get {
            return ResourceManager.GetString("koMacros", resourceCulture);
        }
    }

    internal static string koProject {
        get {
            return ResourceManager.GetString("koProject", resourceCulture);
        }
    }

    internal static string koQuery {
        get {
            return ResourceManager.GetString("koQuery", resourceCulture);
        }
    }

    internal static string koQuery_Designer {
        get {
            return ResourceManager.GetString("koQuery Designer", resourceCulture);
        }
    }

    internal static string koRefactor {
        get {
            return ResourceManager.GetString("koRefactor", resourceCulture);
        }
    }

    internal static string koResources {
        get {
            return ResourceManager.GetString("koResources", resourceCulture);
        }
    }

    internal static string koSchema {
        get {
            return ResourceManager.GetString("koSchema", resourceCulture);
        }
    }

    internal static string koStyles {
        get {
            return ResourceManager.GetString("koStyles", resourceCulture);
        }
    }

    internal static string koTable {
        get {
            return ResourceManager.GetString("koTable", resourceCulture);
        }
    }

    internal static string koTable_Designer {
        get {
            return ResourceManager.GetString("koTable Designer", resourceCulture);
        }
    }

    internal static string koTeam {
        get {
            return ResourceManager.GetString("koTeam", resourceCulture);
        }
    }

    internal static string koTest {
        get {
            return ResourceManager.GetString("koTest", resourceCulture);
        }
    }

    internal static string koTools {
        get {
            return ResourceManager.GetString("koTools", resourceCulture);
        }
    }

    internal static string koView {
        get {
            return ResourceManager.GetString("koView", resourceCulture);
        }
    }

    internal static string koWindow {
        get {
            return ResourceManager.GetString("koWindow", resourceCulture);
        }
    }

    internal static string koXML {
        get {
            return ResourceManager.GetString("koXML", resourceCulture);
        }
    }

    internal static string zh_CHSAction {
        get {
            return ResourceManager.GetString("zh-CHSAction", resourceCulture);
        }
    }

    internal static string zh_CHSAddins {
        get {
            return ResourceManager.GetString("zh-CHSAddins", resourceCulture);
        }
    }

    internal static string zh_CHSBuild {
        get {
            return ResourceManager.GetString("zh-CHSBuild", resourceCulture);
        }
    }

    internal static string zh_CHSClass_Diagram {
        get {
            return ResourceManager.GetString("zh-CHSClass Diagram", resourceCulture);
        }
    }

    internal static string zh_CHSCommunity {
        get {
            return ResourceManager.GetString("zh-CHSCommunity", resourceCulture);
        }
    }

    internal static string zh_CHSData {
        get {
            return ResourceManager.GetString("zh-CHSData", resourceCulture);
        }
    }

    internal static string zh_CHSDatabase {
        get {
            return ResourceManager.GetString("zh-CHSDatabase", resourceCulture);
        }
    }

    internal static string zh_CHSDatabase_Diagram {
        get {
            return ResourceManager.GetString("zh-CHSDatabase Diagram", resourceCulture);
        }
    }

    internal static string zh_CHSDebug {
        get {
            return ResourceManager.GetString("zh-CHSDebug", resourceCulture);
        }
    }

    internal static string zh_CHSDiagram {
        get {
            return ResourceManager.GetString("zh-CHSDiagram", resourceCulture);
        }
    }

    internal static string zh_CHSEdit {
        get {
            return ResourceManager.GetString("zh-CHSEdit", resourceCulture);
        }
    }

    internal static string zh_CHSFile {
        get {
            return ResourceManager.GetString("zh-CHSFile", resourceCulture);
        }
    }

    internal static string zh_CHSFormat {
        get {
            return ResourceManager.GetString("zh-CHSFormat", resourceCulture);
        }
    }

    internal static string zh_CHSFrames {
        get {
            return ResourceManager.GetString("zh-CHSFrames", resourceCulture);
        }
    }

    internal static string zh_CHSHelp {
        get {
            return ResourceManager.GetString("zh-CHSHelp", resourceCulture);
        }
    }

    internal static string zh_CHSImage {
        get {
            return ResourceManager.GetString("zh-CHSImage", resourceCulture);
        }
    }

    internal static string zh_CHSLayout {
        get {
            return ResourceManager.GetString("zh-CHSLayout", resourceCulture);
        }
    }

    internal static string zh_CHSMacros {
        get {
            return ResourceManager.GetString("zh-CHSMacros", resourceCulture);
        }
    }

    internal static string zh_CHSProject {
        get {
            return ResourceManager.GetString("zh-CHSProject", resourceCulture);
        }
    }

    internal static string zh_CHSQuery {
        get {
            return ResourceManager.GetString("zh-CHSQuery", resourceCulture);
        }
    }

    internal static string zh_CHSQuery_Designer {
        get {
            return ResourceManager.GetString("zh-CHSQuery Designer", resourceCulture);
        }
    }

    internal static string zh_CHSRefactor {
        get {
            return ResourceManager.GetString("zh-CHSRefactor", resourceCulture);
        }
    }

    internal static string zh_CHSResources {
        get {
            return ResourceManager.GetString("zh-CHSResources", resourceCulture);
        }
    }

    internal static string zh_CHSSchema {
        get {
            return ResourceManager.GetString("zh-CHSSchema", resourceCulture);
        }
    }

    internal static string zh_CHSStyles {
        get {
            return ResourceManager.GetString("zh-CHSStyles", resourceCulture);
        }
    }

    internal static string zh_CHSTable {
        get {
            return ResourceManager.GetString("zh-CHSTable", resourceCulture);
        }
    }

    internal static string zh_CHSTable_Designer {
        get {
            return ResourceManager.GetString("zh-CHSTable Designer", resourceCulture);
        }
    }

    internal static string zh_CHSTeam {
        get {
            return ResourceManager.GetString("zh-CHSTeam", resourceCulture);
        }
    }

    internal static string zh_CHSTest {
        get {
            return ResourceManager.GetString("zh-CHSTest", resourceCulture);
        }
    }

    internal static string zh_CHSTools {
        get {
            return ResourceManager.GetString("zh-CHSTools", resourceCulture);
        }
    }

    internal static string zh_CHSView {
        get {
            return ResourceManager.GetString("zh-CHSView", resourceCulture);
        }
    }

    internal static string zh_CHSWindow {
        get {
            return ResourceManager.GetString("zh-CHSWindow", resourceCulture);
        }
    }

    internal static string zh_CHSXML {
        get {
            return ResourceManager.GetString("zh-CHSXML", resourceCulture);
        }
    }

    internal static string zh_CHTAction {
        get {
            return ResourceManager.GetString("zh-CHTAction", resourceCulture);
        }
    }

    internal static string zh_CHTAddins {
        get {
            return ResourceManager.GetString("zh-CHTAddins", resourceCulture);
        }
    }

    internal static string zh_CHTBuild {
        get {
            return ResourceManager.GetString("zh-CHTBuild", resourceCulture);
        }
    }

    internal static string zh_CHTClass_Diagram {
        get {
            return ResourceManager.GetString("zh-CHTClass Diagram", resourceCulture);
        }
    }

    internal static string zh_CHTCommunity {
        get {
            return ResourceManager.GetString("zh-CHTCommunity", resourceCulture);
        }
    }

    internal static string zh_CHTData {
        get {
            return ResourceManager.GetString("zh-CHTData", resourceCulture);
        }
    }

    internal static string zh_CHTDatabase {
        get {
            return ResourceManager.GetString("zh-CHTDatabase", resourceCulture);
        }
    }

    internal static string zh_CHTDatabase_Diagram {
        get {
            return ResourceManager.GetString("zh-CHTDatabase Diagram", resourceCulture);
        }
    }

    internal static string zh_CHTDebug {
        get {
            return ResourceManager.GetString("zh-CHTDebug", resourceCulture);
        }
    }

    internal static string zh_CHTDiagram {
        get {
            return ResourceManager.GetString("zh-CHTDiagram", resourceCulture);
        }
    }

    internal static string zh_CHTEdit {
        get {
            return ResourceManager.GetString("zh-CHTEdit", resourceCulture);
        }
    }

    internal static string zh_CHTFile {
        get {
            return ResourceManager.GetString("zh-CHTFile", resourceCulture);
        }
    }

    internal static string zh_CHTFormat {
        get {
            return ResourceManager.GetString("zh-CHTFormat", resourceCulture);
        }
    }

    internal static string zh_CHTFrames {
        get {
            return ResourceManager.GetString("zh-CHTFrames", resourceCulture);
        }
    }

    internal static string zh_CHTHelp {
        get {
            return ResourceManager.GetString("zh-CHTHelp", resourceCulture);
        }
    }

    internal static string zh_CHTImage {
        get {
            return ResourceManager.GetString("zh-CHTImage", resourceCulture);
        }
    }

    internal static string zh_CHTLayout {
        get {
            return ResourceManager.GetString("zh-CHTLayout", resourceCulture);
        }
    }

    internal static string zh_CHTMacros {
        get {
            return ResourceManager.GetString("zh-CHTMacros", resourceCulture);
        }
    }

    internal static string zh_CHTProject {
        get {
            return ResourceManager.GetString("zh-CHTProject", resourceCulture);
        }
    }

    internal static string zh_CHTQuery {
        get {
            return ResourceManager.GetString("zh-CHTQuery", resourceCulture);
        }
    }

    internal static string zh_CHTQuery_Designer {
        get {
            return ResourceManager.GetString("zh-CHTQuery Designer", resourceCulture);
        }
    }

    internal static string zh_CHTRefactor {
        get {
            return ResourceManager.GetString("zh-CHTRefactor", resourceCulture);
        }
    }

    internal static string zh_CHTResources {
        get {
            return ResourceManager.GetString("zh-CHTResources", resourceCulture);
        }
    }

    internal static string zh_CHTSchema {
        get {
            return ResourceManager.GetString("zh-CHTSchema", resourceCulture);
        }
    }

    internal static string zh_CHTStyles {
        get {
            return ResourceManager.GetString("zh-CHTStyles", resourceCulture);
        }
    }

    internal static string zh_CHTTable {
        get {
            return ResourceManager.GetString("zh-CHTTable", resourceCulture);
        }
    }

    internal static string zh_CHTTable_Designer {
        get {
            return ResourceManager.GetString("zh-CHTTable Designer", resourceCulture);
        }
    }

    internal static string zh_CHTTeam {
        get {
            return ResourceManager.GetString("zh-CHTTeam", resourceCulture);
        }
    }

    internal static string zh_CHTTest {
        get {
            return ResourceManager.GetString("zh-CHTTest", resourceCulture);
        }
    }

    internal static string zh_CHTTools {
        get {
            return ResourceManager.GetString("zh-CHTTools", resourceCulture);
        }
    }

    internal static string zh_CHTView {
        get {
            return ResourceManager.GetString("zh-CHTView", resourceCulture);
        }
    }

    internal static string zh_CHTWindow {
        get {
            return ResourceManager.GetString("zh-CHTWindow", resourceCulture);
        }
    }

    internal static string zh_CHTXML {
        get {
            return ResourceManager.GetString("zh-CHTXML", resourceCulture);
        }
    }
}
