// default theme: the helpers the masters and the version notice call
function AddObjEvent(obj, name, fn) {
    if (obj.addEventListener) obj.addEventListener(name, fn, false);
    else if (obj.attachEvent) obj.attachEvent('on' + name, fn);
}
function setCopy(text) {
    if (navigator.clipboard) navigator.clipboard.writeText(text);
    else if (window.clipboardData) window.clipboardData.setData('Text', text);
}
function setHome() {
    try { document.body.style.behavior = 'url(#default#homepage)'; document.body.setHomePage(location.href); }
    catch (e) { alert(location.href); }
}
function dialog() { }
dialog.prototype.init = function () { };
// set('title', t) heads the message; event shows it; button('dialogOk', code) runs code once it is closed with OK
dialog.prototype.set = function (name, value) { this[name] = value; };
dialog.prototype.event = function (msg) { alert(this.title ? this.title + '\n\n' + msg : msg); };
dialog.prototype.button = function (id, code) { if (id == 'dialogOk') new Function(code)(); };
// SendMessage links: the message form in a pop-up window
function openWindow(url, width, height, title) {
    window.open(url, '_blank', 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes');
}
