// Stand-in for Hexa.NET.ImGui: ImGui.NET provides the Dear ImGui names the code uses.
global using ImGuiNET;
