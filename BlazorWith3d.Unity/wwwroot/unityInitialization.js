// The startup script of BaseUnityRenderer: starts a Unity WebGL build inside the component's
// container, using the fixed ids of its markup.

// extraArg is GetExtraArg's object: unityBuildFilesRootPath and serializerType. Returns the Unity
// instance, or nothing when the build failed to start, whose message #unity-warning then shows.
export async function initializeUnity(container, extraArg) {
    const canvas = container.querySelector("#unity-canvas");
    const loadingBar = container.querySelector("#unity-loading-bar");
    const progressBarFull = container.querySelector("#unity-progress-bar-full");
    const warning = container.querySelector("#unity-warning");
    const buildUrl = extraArg.unityBuildFilesRootPath + "/Build";

    canvas.style.width = canvas.style.height = "100%";
    loadingBar.style.display = "block";
    try {
        await new Promise((resolve, reject) => {
            const script = document.createElement("script");
            script.src = buildUrl + "/Build.loader.js";
            script.onload = resolve;
            script.onerror = () => reject(new Error("Could not load " + script.src));
            document.body.appendChild(script);
        });
        const instance = await createUnityInstance(canvas, {
            dataUrl: buildUrl + "/Build.data",
            frameworkUrl: buildUrl + "/Build.framework.js",
            codeUrl: buildUrl + "/Build.wasm",
            serializerType: extraArg.serializerType,
        }, progress => progressBarFull.style.width = 100 * progress + "%");
        loadingBar.style.display = "none";
        return instance;
    } catch (e) {
        warning.textContent = e.message ?? String(e);
    }
}
