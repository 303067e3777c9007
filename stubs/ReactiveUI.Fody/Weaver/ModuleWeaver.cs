// Stand-in for the ReactiveUI.Fody weaver (not served here): [Reactive] setters raise change notifications through ReactiveUI,
// [ObservableAsProperty] getters read the ObservableAsPropertyHelper<T> field "$Name" that ToPropertyEx fills.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    const string Helpers = "ReactiveUI.Fody.Helpers.";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override void Execute()
    {
        MethodReference raise = null;
        TypeReference oaph = null;
        MethodReference oaphValue = null;
        foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && t.HasProperties))
        {
            foreach (var property in type.Properties)
            {
                // Only [Reactive] and [ObservableAsProperty] are woven in this stub; the
                // ReactiveUI.Fody weaver also handles [ReactiveDependency], which is left
                // untouched here.
                var reactive = Has(property, "ReactiveAttribute");
                var oap = Has(property, "ObservableAsPropertyAttribute") || (property.GetMethod != null && Has(property.GetMethod, "ObservableAsPropertyAttribute"));
                if (!reactive && !oap)
                {
                    continue;
                }
                if (!IsReactiveObject(type))
                {
                    WriteWarning($"{type.FullName}.{property.Name}: not on an IReactiveObject, left unwoven.");
                    continue;
                }
                var self = type.HasGenericParameters ? (TypeReference)type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : type;
                if (reactive)
                {
                    var backing = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                    if (backing == null || property.SetMethod == null || backing.IsStatic)
                    {
                        WriteWarning($"{type.FullName}.{property.Name}: [Reactive] needs an instance auto-property with a setter, left unwoven.");
                        continue;
                    }
                    if (raise == null)
                    {
                        raise = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));
                    }
                    var call = new GenericInstanceMethod(raise);
                    call.GenericArguments.Add(self);
                    call.GenericArguments.Add(property.PropertyType);
                    Rewrite(property.SetMethod, null,
                        Instruction.Create(OpCodes.Ldarg_0), Instruction.Create(OpCodes.Ldarg_0), Instruction.Create(OpCodes.Ldflda, FieldOf(backing, self)),
                        Instruction.Create(OpCodes.Ldarg_1), Instruction.Create(OpCodes.Ldstr, property.Name), Instruction.Create(OpCodes.Call, call),
                        Instruction.Create(OpCodes.Pop), Instruction.Create(OpCodes.Ret));
                }
                else
                {
                    if (property.GetMethod == null || property.SetMethod != null)
                    {
                        WriteWarning($"{type.FullName}.{property.Name}: [ObservableAsProperty] needs a get-only property, left unwoven.");
                        continue;
                    }
                    if (oaph == null)
                    {
                        var def = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
                        oaph = ModuleDefinition.ImportReference(def);
                        oaphValue = ModuleDefinition.ImportReference(def.Properties.Single(p => p.Name == "Value").GetMethod);
                    }
                    var field = new FieldDefinition("$" + property.Name, FieldAttributes.Private, oaph.MakeGenericInstanceType(property.PropertyType));
                    type.Fields.Add(field);
                    var value = new MethodReference(oaphValue.Name, oaphValue.ReturnType, field.FieldType) { HasThis = true };
                    var local = new VariableDefinition(property.PropertyType);
                    var read = Instruction.Create(OpCodes.Callvirt, value);
                    Rewrite(property.GetMethod, local,
                        Instruction.Create(OpCodes.Ldarg_0), Instruction.Create(OpCodes.Ldfld, FieldOf(field, self)), Instruction.Create(OpCodes.Dup),
                        Instruction.Create(OpCodes.Brtrue_S, read), Instruction.Create(OpCodes.Pop),
                        Instruction.Create(OpCodes.Ldloca_S, local), Instruction.Create(OpCodes.Initobj, property.PropertyType), Instruction.Create(OpCodes.Ldloc, local),
                        Instruction.Create(OpCodes.Ret), read, Instruction.Create(OpCodes.Ret));
                }
            }
        }
    }

    static bool Has(ICustomAttributeProvider member, string name) =>
        member.CustomAttributes.Any(a => a.AttributeType.FullName == Helpers + name);

    static FieldReference FieldOf(FieldDefinition field, TypeReference self) =>
        self == field.DeclaringType ? (FieldReference)field : new FieldReference(field.Name, field.FieldType, self);

    static void Rewrite(MethodDefinition method, VariableDefinition local, params Instruction[] code)
    {
        var body = method.Body;
        body.Instructions.Clear();
        body.Variables.Clear();
        body.ExceptionHandlers.Clear();
        if (local != null)
        {
            body.Variables.Add(local);
            body.InitLocals = true;
        }
        foreach (var instruction in code)
        {
            body.Instructions.Add(instruction);
        }
        method.DebugInformation.SequencePoints.Clear();
    }

    bool IsReactiveObject(TypeDefinition type)
    {
        for (var t = type; t != null; t = Resolve(t.BaseType))
        {
            if (t.FullName == "ReactiveUI.IReactiveObject" || t.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
            {
                return true;
            }
        }
        return false;
    }

    static TypeDefinition Resolve(TypeReference type)
    {
        try
        {
            return type?.Resolve();
        }
        catch (AssemblyResolutionException)
        {
            return null;
        }
    }
}
